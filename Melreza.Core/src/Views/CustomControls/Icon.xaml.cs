/*
 * A tappable menu tile that shows an image and a caption. A tap pushes a page onto the navigation
 * stack, chosen by comparing the caption text against fixed strings.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.ViewModels;
using Melreza.Core.Views.Pages.Birth;
using Melreza.Core.Views.Pages.Melreza;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Icon : ContentView
    {
        UserEntity _user;
        /// <summary>
        /// The string iconSource is assigned to the image's Source through Xamarin.Forms' implicit
        /// string-to-ImageSource conversion. The tap recognizer is attached to the whole view, so a
        /// tap anywhere on the tile reaches IconMenu_Clicked.
        /// </summary>
        public Icon(string iconSource, string text)
        {
            InitializeComponent();
            _image.Source = iconSource;
            _text.Text = text;
            _user = new UserEntity();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += IconMenu_Clicked;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        async void IconMenu_Clicked(object sender, EventArgs e)
        {
            // Matching is an exact, case-sensitive comparison of the displayed caption. A caption
            // that equals none of the three strings makes the tap do nothing.
            if (_text.Text == "Naissance")
            {
              await  Navigation.PushAsync(new BirthDeclaration());
            }
            if (_text.Text == "Transport")
            {
              await  Navigation.PushAsync(new BirthDeclaration());
            }
            if (_text.Text == "Mes bovins")
            {
                await Navigation.PushAsync(new MelrezaList());
            }
        }

        /// <summary>
        /// Pushes the birth declaration page whenever the image gains focus.
        /// </summary>
        private async void _image_Focused(object sender, FocusEventArgs e)
        {
            await Navigation.PushAsync(new BirthDeclaration());
            
        }
    }
}
