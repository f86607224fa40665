/*
 * Turns keystrokes from a Bluetooth HID scanner, typed into BlueToothEntry, into a boucle/troupeau
 * pair. Input runs through ComputeInput either one second after a text change or when the entry
 * completes. Each accepted scan sets Boucle and Troupeau, raises HasScannedSomething and appends a
 * label to the scrolling list. Every exit path runs CloseAllPopup, which shrinks the frame and
 * then pops all popups.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

using Melreza.Core.Service.Interface;
using System.Linq;
using Melreza.Core.Localisation;

using Melreza.Core.Views.Control;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Melreza.Core.Common.Scheme;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;

namespace Melreza.Core.Views.Pages.Consult
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BluetoothScanningPopup : PopupPage
    {
        /// <summary>
        /// Set true after each successful decode and only reset here by the constructor; the public
        /// setter lets callers clear it.
        /// </summary>
        public bool NewInputEntered { get; set; }
        public string Boucle { get; private set; }
        public string Troupeau { get; private set; }

        public bool CanAnimate { get; set; }
        public bool WannaGoBackToMenu { get; private set; }

        /// <summary>
        /// Raised with this popup as sender after Boucle and Troupeau are assigned, so handlers can
        /// read both.
        /// </summary>
        public event EventHandler HasScannedSomething;

        /// <summary>
        /// Raised with a null sender by the hardware back button and with the button as sender by
        /// the two menu buttons.
        /// </summary>
        public event EventHandler IsBackForGood;

        private IMystifySoftKeyboardService _keyboardMystifier;
        private IBarcodeBoucleDecoderService _barcodeBoucleDecoder;

        public BluetoothScanningPopup(bool fromConsultMenu = false)
        {
            InitializeComponent();

            _barcodeBoucleDecoder = AppContainer.Container.Resolve<IBarcodeBoucleDecoderService>();
            _keyboardMystifier = AppContainer.Container.Resolve<IMystifySoftKeyboardService>();

            Done.Text = AppResources.GenericDone;
            Message.Text = AppResources.AlertPleaseTurnOnBluetoothAndConnectAnHIDDevice;

            NewInputEntered = false;
            CanAnimate = true;
        }

        protected override bool OnBackButtonPressed()
        {
            CloseAllPopup();
            // Unlike the button paths, this leaves WannaGoBackToMenu unchanged; returning true
            // stops the default back navigation.
            IsBackForGood?.Invoke(null, null);
            return true;
        }

        protected override void OnDisappearing()
        {
            _keyboardMystifier.DeMystify();
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus keeps scanner keystrokes landing in the entry; text left from a previous
            // showing is cleared.
            BlueToothEntry.Focus();
            BlueToothEntry.Text = "";
        }

        public void Close()
        {
            CloseAllPopup();
        }

        private async void BlueToothEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Unhooking for the wait means further characters from the same scan start no extra
            // delayed runs, and clearing the text inside ComputeInput does not re-enter this
            // handler.
            BlueToothEntry.TextChanged -= BlueToothEntry_TextChanged;
            await Task.Delay(TimeSpan.FromSeconds(1));
            ComputeInput();
            BlueToothEntry.TextChanged += BlueToothEntry_TextChanged;
        }

        private void BlueToothEntry_Completed(object sender, EventArgs e)
        {
            ComputeInput();
        }

        private void ComputeInput()
        {
            var hasScanned = BlueToothEntry.Text;

            // Only input that looks complete is handled: 12 or more characters without a space, or
            // 24 or more with one. A 20-character value containing a space is left in place to
            // keep accumulating.
            if ((hasScanned.Length >= 12 && !hasScanned.Contains(' ')) || (hasScanned.Length >= 24 && hasScanned.Contains(' ')))
            {
                // Cleared before decoding, so the next scan starts empty even when decoding fails
                // or throws.
                BlueToothEntry.Text = "";

                try
                {
                    if (BluetoothEntryIsCorrect(hasScanned, out var boucle, out var troupeau))
                    {
                        Boucle = boucle;
                        Troupeau = troupeau;
                        NewInputEntered = true;
                        HasScannedSomething?.Invoke(this, null);
                        AddLabel(boucle, troupeau);
                    }
                }
                catch (Exception ex)
                {
                    // Decoder failures are reported and swallowed; focus is still restored below.
                    AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                }
                BlueToothEntry.Focus();
            }
        }

        private async void AddLabel(string boucle, string troupeau)
        {
            var boucleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 26,
                TextColor = Color.White,
                Text = boucle + " " + troupeau,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            ScannedBoucleContainer.Children.Add(boucleLabel);

            // Scrolls to the end so the newest scan stays visible.
            await DaScroll.ScrollToAsync(ScannedBoucleContainer, ScrollToPosition.End, true);
        }

        private bool BluetoothEntryIsCorrect(string input, out string boucle, out string troupeau)
        {
            _barcodeBoucleDecoder.Decode(input, out boucle, out troupeau);
            // Success depends only on boucle being non-null; troupeau may still be null.
            return boucle != null;
        }

        private void BlueToothEntry_Focused(object sender, FocusEventArgs e)
        {
        }

        private void BlueToothEntry_Unfocused(object sender, FocusEventArgs e)
        {
        }

        private async void CloseAllPopup()
        {
            Logo.StopAnimation();
            var taskSource = new TaskCompletionSource<bool>();
            var startHeight = FrameContainer.Height;
            // Shrinks the frame from its current height to 70 over 250 ms at 16 ms steps; when it
            // finishes, a further 300 ms pass before the popups are popped. TrySetResult tolerates
            // the finish callback completing the task more than once.
            FrameContainer.Animate("HideAnimation", (d) => FrameContainer.HeightRequest = d, startHeight, 70, 16, 250, null, async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });
            await taskSource.Task;

            await Navigation.PopAllPopupAsync();
        }

        private void Done_Clicked(object sender, EventArgs e)
        {
            // Same sequence as BackToMenuConsultButton_Touched: flag, event, then close.
            WannaGoBackToMenu = true;
            IsBackForGood?.Invoke(sender, e);
            CloseAllPopup();
        }

        private void BackToMenuConsultButton_Touched(object sender, EventArgs e)
        {
            WannaGoBackToMenu = true;
            IsBackForGood?.Invoke(sender, e);
            CloseAllPopup();
        }
    }
}
