/*
 * Shows a tutorial alert popup that animates in when it appears and animates out before closing
 * every open popup. The back button, the close tap and a background click all call CloseAllPopup,
 * which is guarded by isClosing. Tapping the image pops only the top popup, with no animation.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alert
    {
        /// <summary>
        /// Set by the first close request and reset in OnAppearing, so repeated triggers start only
        /// one hide sequence.
        /// </summary>
        bool isClosing;

        public Alert()
        {
            InitializeComponent();

            FrameContainer.WidthRequest = 625;
            FrameContainer.HeightRequest = 524;
        }

        protected override bool OnBackButtonPressed()
        {
            CloseAllPopup();
            // True marks the press as handled, so the popup closes only through the animated path.
            return true;
        }

        void Close_Tapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            return false;
        }

        async void Img_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        async void CloseAllPopup()
        {
            if (isClosing)
                return;
            isClosing = true;
            // Animate's finished callback can't be awaited, so this source carries its completion
            // back to this method.
            var taskSource = new TaskCompletionSource<bool>();
            var currentHeight = FrameContainer.Height;
            await Task.WhenAll(Img.FadeTo(0, 250));
            // Shrinks the frame from its measured height to 70 (e.g. 524→70) over 250 ms in 16 ms
            // steps, then waits 300 ms more.
            FrameContainer.Animate("HideAnimation", d =>
            {
                FrameContainer.HeightRequest = d;
            }, currentHeight, 70, 16, 250, null, async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });
            await taskSource.Task;
            await Navigation.PopAllPopupAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            isClosing = false;
            // The image and frame start hidden, then scale and fade in together over 250 ms.
            Img.Scale = 0.3;
            Img.Opacity = 0;
            FrameContainer.Opacity = FrameContainer.Opacity = 0;
            await Task.WhenAll(Img.ScaleTo(1, 250), Img.FadeTo(1, 250), FrameContainer.FadeTo(1, 250));
        }
    }
}
