// Stands in for the Android animation ticker: no frames are drawn here.
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>
    /// Reports animations as disabled, so Forms jumps every animation (FadeTo, ScaleTo, ...) to its
    /// end at once.
    /// </summary>
    internal sealed class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            SendFinish();
        }

        protected override void DisableTimer()
        {
        }
    }
}
