/*
 * Shows an animated popup with a randomly chosen central picture that the user can swap by
 * tapping, pinching or swiping, or drag around by panning. The picture is picked and sized in one
 * routine, which the constructor and every swap gesture call. Opening animates the parts in three
 * stages, and closing fades them out, shrinks the frame's height and then removes all popups.
 */
using Melreza.Core.Common.Scheme;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkInProgress
    {
        private string[] _imageSource;
        private Random _rnd;

        private double _totalY;
        private double _totalX;

        public WorkInProgress()
        {
            InitializeComponent();
            _imageSource = new string[] { "cook", "mobile", "paint" };
            _rnd = new Random();
            DefineImage();
        }

        /// <summary>
        /// Picks one of the three names at random and sizes the image to half the shorter screen
        /// side. Example: a 375 by 667 screen gives 375 / 2 = 187, since the division is on whole
        /// numbers. The same name can come up twice in a row.
        /// </summary>
        private void DefineImage()
        {
            string source = "workinprogress" + _imageSource[_rnd.Next(0, 3)] + ".png";
            // The size and source are set on the UI thread because this also runs after awaited
            // animations in the gesture handlers.
            Device.BeginInvokeOnMainThread(() =>
            {
                ImageCentral.WidthRequest = App.ScreenWidth / 2;
                if (App.ScreenWidth > App.ScreenHeight)
                {
                    ImageCentral.WidthRequest = App.ScreenHeight / 2;
                }
                ImageCentral.Source = source;
            });
        }

        async void Close_Tapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Returning false keeps the popup open when its backdrop is tapped, so only the close
        /// control dismisses it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        async void SaveButton_Clicked(object sender, EventArgs e)
        {
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Minus one clears any fixed height that the closing animation set, so the frame sizes
            // to its content again.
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

            uint duration = 400;
            // Stage one slides the container in from ten units left and grows the image. Stage two
            // reveals the main content, and stage three shows the buttons and spins the close icon
            // upright.
            await Task.WhenAll(new Task<bool>[] { Container.TranslateTo(0, 0, duration, Easing.SpringOut),
                                                     Container.FadeTo(1, 250),
                                                     Img.ScaleTo(1, 250),
                                                     Img.FadeTo(1, 250)});

            await Task.WhenAll(new Task<bool>[] { MainContainer.ScaleTo(1,250),
                                                  MainContainer.FadeTo(1,250)});

            await Task.WhenAll(new Task<bool>[] { ButtonStack.ScaleTo(1,250),
                                                  ButtonStack.FadeTo(1,250),
                                                  CloseImage.FadeTo(1, 250),
                                                  CloseImage.ScaleTo(1,250,Easing.SpringOut),
                                                  CloseImage.RotateTo(0, 250)});
        }

        async void CloseAllPopup()
        {
            // The completion source turns the callback-based Animate into something that can be
            // awaited, so popping waits for the collapse to finish.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            var currentHeight = FrameContainer.Height;

            await MainContainer.FadeTo(0, 250);
            await Task.WhenAll(new Task<bool>[] { ButtonStack.FadeTo(0, 250),
                                                  CloseImage.FadeTo(0, 250),
                                                  CloseImage.ScaleTo(0, 250,Easing.SpringOut),
            });

            // Shrinks the frame from its measured height down to 80 over 250 ms. It then waits 300
            // ms more before releasing the await below.
            FrameContainer.Animate("HideAnimation", (d) => { FrameContainer.HeightRequest = d; }, currentHeight, 80, length: 250, finished: async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });
            await taskSource.Task;
            await Navigation.PopAllPopupAsync(true);
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Stops any transition still running, so a new gesture restarts from the image's
            // current state.
            ImageCentral.CancelAnimations();
            await Task.WhenAll(ImageCentral.FadeTo(0, 400), ImageCentral.ScaleTo(0, 350));
            DefineImage();
            await Task.WhenAll(ImageCentral.FadeTo(1, 400), ImageCentral.ScaleTo(1, 350));
        }

        private async void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Started and Completed pan events report zero totals, so skipping them leaves the
            // image where the finger let go instead of snapping back.
            if (e.TotalX != 0 || e.TotalY != 0)
            {
                ImageCentral.TranslationX = e.TotalX;
                ImageCentral.TranslationY = e.TotalY;
            }
        }

        private async void PinchedGestureRecognizer_Swiped(object sender, PinchGestureUpdatedEventArgs e)
        {
            ImageCentral.CancelAnimations();

            // Same swap as the tap, but the image spins out and back instead of shrinking.
            await Task.WhenAll(ImageCentral.FadeTo(0, 400), ImageCentral.RotateTo(-360, 350));
            DefineImage();
            await Task.WhenAll(ImageCentral.FadeTo(1, 400), ImageCentral.RotateTo(0, 350));

        }

        private async void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            ImageCentral.CancelAnimations();
            var y = 0;
            var x = 0;
            // Sends the image a full screen width or height in the swipe's direction. For example,
            // a left swipe on a 375-wide screen moves it to x = -375. It then brings the new
            // picture back from there to the centre.
            switch (e.Direction)
            {
                case SwipeDirection.Right:
                    x = App.ScreenWidth;
                    break;
                case SwipeDirection.Left:
                    x = -App.ScreenWidth;
                    break;
                case SwipeDirection.Up:
                    y = -App.ScreenHeight;
                    break;
                case SwipeDirection.Down:
                    y = App.ScreenHeight;
                    break;
                default:
                    break;
            }

            await Task.WhenAll(ImageCentral.FadeTo(0, 400), ImageCentral.TranslateTo(x, y, 350));
            DefineImage();
            await Task.WhenAll(ImageCentral.FadeTo(1, 400), ImageCentral.TranslateTo(0, 0, 350));
        }
    }
}
