/*
 * A popup page that summarises the TroupeauEntity assigned to Troupeau: counts from its
 * MelrezaList split by Sexe, the BoucleList count, the IBR status and the veterinary name, plus an
 * animated row of logo images. Assigning Troupeau fills the labels and starts the image row.
 * OnAppearing brings the sections in through three staged scale and fade steps. Closing runs the
 * reverse: fades, a height collapse of FrameContainer, then removal of every popup from the stack.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.Models;
using SyneRex.CoreShared.Common.Constant;
using System.Linq;

namespace Melreza.Core.Views.Pages.Melreza.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TroupeauInfo : PopupPage
    {
        TroupeauEntity _troupeau;
        public TroupeauEntity Troupeau
        {
            get { return _troupeau; }
            set
            {
                // Reassigning the same instance is ignored, so the labels and grid are only
                // rebuilt for a new value.
                if (value != _troupeau)
                {
                    _troupeau = value;
                    // Uses named XAML elements, so Troupeau has to be set after the constructor
                    // has run InitializeComponent.
                    ShowThemWhatYouVeGot();
                }
            }
        }

        private void ShowThemWhatYouVeGot()
        {
            // Not awaited: the labels below are filled while the images are still animating in.
            DrawASBLImage();
            int nbMelreza = _troupeau.MelrezaList.Count;
            int mallet = _troupeau.MelrezaList.Where(b => b.Sexe == "MAL").Count();
            NumeroTroupeau.Text = _troupeau.Id;
            NombreDeMelreza.Text = string.Format("{0} {1}", nbMelreza, Localisation.AppResources.LabelMelreza);
            NombreHomme.Text = string.Format("{0} {1}", Constant.Sexe()["MAL"], mallet);
            // The second count is the total minus the "MAL" count, so any other Sexe value lands
            // here; 10 items with 3 "MAL" show 3 and 7.
            NombreFemme.Text = string.Format("{0} {1}", Constant.Sexe()["FEM"], nbMelreza - mallet);
            NombreBoucle.Text = string.Format("{0} {1}", _troupeau.BoucleList.Count, Localisation.AppResources.LabelBoucleEnStock);
            IBR.Text = Localisation.AppResources.LabelIBR + "-" + _troupeau.Status.IBR;
            Veterinary.Text = !string.IsNullOrWhiteSpace(_troupeau.VeterinaryName) ? "Vet" + _troupeau.VeterinaryName : "";
        }

        async Task DrawASBLImage()
        {
            var nombreDeColumn = SetImageList();
            for (var i = 0; i < nombreDeColumn.Count; i++)
            {
                // One star column per image, so the images share the grid width equally; a single
                // image takes the whole width.
                GridImage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            for (var i = 0; i < nombreDeColumn.Count; i++)
            {
                GridImage.Children.Add(nombreDeColumn[i], i, 0);

                // The animations are started without waiting; the 150 ms delay only staggers when
                // the next image is added.
                _ = Task.WhenAll(
                nombreDeColumn[i].ScaleTo(1, 250),
                nombreDeColumn[i].FadeTo(1, 100));
                await Task.Delay(150);
            }
        }

        List<Image> SetImageList()
        {
            List<Image> nombreDeColumn = new List<Image>();
            nombreDeColumn.Add(logoVelvalin);
            // The image is made visible here because it only appears once it is added to the list.
            logoVelvalin.IsVisible = true;
            return nombreDeColumn;
        }
        public TroupeauInfo()
        {
            InitializeComponent();
        }

        async void Close_Tapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Returning false keeps the popup open on a background tap, so it can only be dismissed
        /// through Close_Tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        async void SaveButton_Clicked(object sender, EventArgs e)
        {


        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // -1 returns the frame to automatic sizing, undoing the fixed height left by the close
            // animation.
            FrameContainer.HeightRequest = -1;
            CloseImage.Rotation = 30;
            CloseImage.Scale = .3;
            CloseImage.Opacity = 0;
            Img.Scale = .3;
            Img.Opacity = 0;

            MainContainer.Scale = .3;
            MainContainer.Opacity = 0;

            ButtonStack.Scale = .3;
            ButtonStack.Opacity = 0;

            // Starts 10 units to the left so TranslateTo slides the container into place.
            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;


            await Task.WhenAll(
                Container.TranslateTo(0, 0, 400, Easing.SpringOut),
                Container.FadeTo(1, 250),

                Img.ScaleTo(1, 250),
                Img.FadeTo(1, 250));

            await Task.WhenAll(
                MainContainer.ScaleTo(1, 250),
                MainContainer.FadeTo(1, 250)
            );
            await Task.WhenAll(
                ButtonStack.ScaleTo(1, 250),
                ButtonStack.FadeTo(1, 250),

                CloseImage.FadeTo(1, 250),
                CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                CloseImage.RotateTo(0, 250));
        }

        async void CloseAllPopup()
        {
            var taskSource = new TaskCompletionSource<bool>();
            // Captured before any fading as the starting value for the height collapse.
            double currentHeight = FrameContainer.Height;
            await Task.WhenAll(
                MainContainer.FadeTo(0, 250));
            await Task.WhenAll(
                ButtonStack.FadeTo(0, 250),
                CloseImage.FadeTo(0, 250),
                CloseImage.ScaleTo(0, 250, Easing.SpringOut));

            // Drives HeightRequest from the captured height down to 80 over 250 ms in 16 ms steps;
            // the finished callback waits another 300 ms before releasing the await below.
            FrameContainer.Animate("HideAnimation",
                                   new Action<double>((d) => FrameContainer.HeightRequest = d),
                                   currentHeight, 80, 16, 250,
                                   null, async (d, b) =>
                                   {
                                       await Task.Delay(300);
                                       taskSource.TrySetResult(true);
                                   });
            await taskSource.Task;
            // Removes all popups on the stack, not only this one.
            await Navigation.PopAllPopupAsync();
        }
    }
}
