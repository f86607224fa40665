/*
 * A popup page with a single toggle (Radio) whose state is exposed through Response and mirrored
 * by a bell icon. Opening plays a staged entrance animation and then checks the toggle. Either the
 * close tap or the save button runs a shared exit sequence that fades the content, collapses the
 * frame and pops every open popup.
 */
using Melreza.Core.Localisation;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Deal.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotifyTransporter : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set to true in the constructor and after the entrance animation, and set false by the
        /// close tap or by unchecking Radio.
        /// </summary>
        public bool Response { get; private set; }
        public NotifyTransporter()
        {
            InitializeComponent();
            Response = true;
        }

        private async void Close_Tapped(object sender, EventArgs e)
        {
            // Set before closing, so a caller reading Response after dismissal sees false.
            Response = false;
            ImgSource.Source = "nobellwhite.png";
            await Radio.Uncheck();
            CloseAllPopup();
        }

        /// <summary>
        /// Returning false keeps the popup open on outside taps, so only the close tap or the save
        /// button dismisses it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void SaveButton_Clicked(object sender, EventArgs e)
        {
            // Leaves Response as the toggle last set it.
            CloseAllPopup();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Resets every animated element to its hidden, shrunk start, so each appearance
            // replays. A HeightRequest of -1 clears the fixed height left by the exit collapse.
            FrameContainer.HeightRequest = -1;
            CloseImage.Rotation = 30;
            CloseImage.Scale = 0.3;
            CloseImage.Opacity = 0;
            Img.Scale = 0.3;
            Img.Opacity = 0;
            MainContainer.Scale = 0.3;
            MainContainer.Opacity = 0;
            ButtonStack.Scale = 0.3;
            ButtonStack.Opacity = 0;
            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;

            // The three stages run one after another, and the animations within each stage run
            // together.
            await Task.WhenAll( Container.TranslateTo(0, 0, 400, Easing.SpringOut),  Container.FadeTo(1, 250), Img.ScaleTo(1, 250), Img.FadeTo(1, 250));
            await Task.WhenAll(MainContainer.ScaleTo(1, 250), MainContainer.FadeTo(1, 250));
            await Task.WhenAll(ButtonStack.ScaleTo(1, 250), ButtonStack.FadeTo(1, 250), CloseImage.FadeTo(1, 250), CloseImage.ScaleTo(1, 250, easing: Easing.SpringOut), CloseImage.RotateTo(0, 250));
            Response = true;
            await Radio.Check();
        }

        private async void CloseAllPopup()
        {
            // Bridges the callback-based Animate into an await, so the pop happens only after the
            // collapse and a further 300 ms delay.
            var taskSource = new TaskCompletionSource<bool>();
            var currentHeight = FrameContainer.Height;
            await MainContainer.FadeTo(0, 250);
            await Task.WhenAll(ButtonStack.FadeTo(0, 250), CloseImage.FadeTo(0, 250), CloseImage.ScaleTo(0, 250, easing: Easing.SpringOut));
            // Shrinks HeightRequest from the measured height down to 80, for example from 400 to
            // 80.
            FrameContainer.Animate("HideAnimation", (d) => FrameContainer.HeightRequest = d, currentHeight, 80, finished: async (d, b) => { await Task.Delay(300); taskSource.TrySetResult(true); });
            await taskSource.Task;
            // Removes every popup on the stack, not only this one.
            await Navigation.PopAllPopupAsync();
        }

        private async void NotifyTransportera_Checked(object sender, EventArgs e)
        {
            // Keeps Response and the bell icon in step with the toggle.
            if (!Radio.IsChecked)
            {
                Response = false;
                ImgSource.Source = "nobellwhite";
            }
            else
            {
                Response = true;
                ImgSource.Source = "bellwhite";
            }
        }
    }
}
