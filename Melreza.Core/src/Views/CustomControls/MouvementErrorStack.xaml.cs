/*
 * A Xamarin.Forms view shows one black message label inside the frame stack and holds a localized
 * "modify" button that starts hidden; AddTapEventHandler wires one handler to both the inner frame
 * tap and that button.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Views.CustomControls;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MouvementErrorStack : ContentView
    {
        string _messageList;

        public MouvementErrorStack(string messageList)
        {
            InitializeComponent();
            _messageList = messageList;
            this.Modifier.IsVisible = false;
            FrameStack.Children.Add(new DetailLabel { TextColor = Color.Black, Text = messageList });
            Modifier.Text = AppResources.BoutonModifier;

        }


        /// <summary>
        /// Builds a red horizontal rule one unit high.
        /// </summary>
        BoxView GenerateSeparator()
        {
            return new BoxView { Color = Theme.Red, HeightRequest = 1 };
        }


        /// <summary>
        /// Each call adds another recognizer and subscription, so calling it twice runs the handler
        /// twice per tap or click.
        /// </summary>
        internal void AddTapEventHandler(EventHandler eventHandler)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += eventHandler;
            this.DaInnaFrame.GestureRecognizers.Add(tapGestureRecognizer);
            Modifier.Clicked += eventHandler;
        }
    }
}
