/*
 * A popup page that closes itself with an animation when the OK button, a tap, the back button or
 * a background tap fires. Closing fades the Welcome element, then shrinks the frame's height to
 * 70, and only then pops every popup from navigation.
 */
namespace Melreza.Core.Views.Pages.Tutorial
{
    using System;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : PopupPage
    {
        public Menu()
        {
            this.InitializeComponent();
            // Gray at half opacity, so the page behind stays partly visible.
            this.FrameContainer.BackgroundColor = Color.FromRgba(117, 117, 117, 0.5);
        }

        private void Ok_Clicked(object sender, EventArgs e)
        {
            this.CloseAllPopup();
        }

        protected override bool OnBackButtonPressed()
        {
            this.CloseAllPopup();
            // Returning true consumes the back press, so only the animated close runs.
            return true;
        }

        /// <summary>
        /// Close the page when you tap
        /// </summary>
        /// <param name="sender">View</param>
        /// <param name="e">args</param>
        private void Close_Tapped(object sender, EventArgs e)
        {
            this.CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            this.CloseAllPopup();
            // Returning false leaves the closing to CloseAllPopup.
            return false;
        }

        private async void CloseAllPopup()
        {
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            // Captured as the animation's starting height.
            double currentHeight = this.FrameContainer.Height;
            await Task.WhenAll(this.Welcome.FadeTo(0, 250));
            // Animates HeightRequest from the current height to 70 over 250 ms in 16 ms steps. The
            // finished callback waits another 300 ms before signalling.
            this.FrameContainer.Animate("HideAnimation", d => this.FrameContainer.HeightRequest = d, currentHeight, 70, 16, 250, null, async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });
            // Makes the callback-based animation awaitable, so popping waits for the animation
            // plus the delay.
            await taskSource.Task;
            await this.Navigation.PopAllPopupAsync();
        }

        protected override async void OnAppearing()
        {
        }
    }
}
