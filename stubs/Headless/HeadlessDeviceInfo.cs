// Stands in for the Android device information that Forms.Init installs (Device.Info): a phone
// of 360x640 at density 3.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    internal sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
