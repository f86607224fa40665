/*
 * Pulses three nested logo layers in a repeating breathing animation. StartAnimation runs one pass
 * at once, then a 3000 ms timer starts a new pass each tick while CanAnimate is true.
 * StopAnimation clears the flag and cancels running scaling, and the timer ends at its next tick.
 */
using Melreza.Core.Common.Scheme;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BluetoothLogo : ContentView
    {
        public bool CanAnimate { get; set; }

        public BluetoothLogo()
        {
            InitializeComponent();

            if(Device.RuntimePlatform == "Android")
            {
                LogoS.CornerRadius = 60;
                LogoM.CornerRadius = 80;
                LogoL.CornerRadius = 110;
            }
        }

        #region Animation

        public void StopAnimation()
        {
            CanAnimate = false;

            CancelAnimationOfThiSSHittyBluetoothLogo();
        }

        private void CancelAnimationOfThiSSHittyBluetoothLogo()
        {
            LogoS.CancelAnimations();
            LogoM.CancelAnimations();
            LogoL.CancelAnimations();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (CanAnimate)
            {
                StartAnimation();
            }
        }

        public void StartAnimation()
        {
            Task.Run(() => AnimateThisShittyBluetoothLogo());

            // Each pass lasts 1375 + 1375 + 250 = 3000 ms, so a new pass starts as the last ends;
            // cancelling first clears any pass still running.
            Device.StartTimer(TimeSpan.FromMilliseconds(3000), () =>
            {
                if (CanAnimate)
                {
                    CancelAnimationOfThiSSHittyBluetoothLogo();
                    AnimateThisShittyBluetoothLogo();
                }

                // Returning false ends this timer, so resuming needs another StartAnimation call.
                return CanAnimate;
            });
        }

        private Task AnimateThisShittyBluetoothLogo()
        {
            return Task.Run(async () =>
            {
                await Task.WhenAll(LogoS.ScaleTo((double)1.25, (uint)1375), LogoM.ScaleTo((double)1.3, (uint)1375), LogoL.ScaleTo((double)1.4, (uint)1375));
                await Task.WhenAll(LogoS.ScaleTo(0.9, 1375), LogoM.ScaleTo(0.85, 1375), LogoL.ScaleTo(0.7, 1375));
                await Task.WhenAll(LogoS.ScaleTo(1, 250), LogoM.ScaleTo(1, 250), LogoL.ScaleTo(1, 250));
            });
        }

        #endregion
    }
}
