// Stands in for one thing on the phone's screen that a finger can reach: the numbered line of the
// text screen and what "tap N" / "type N text" does with it.
using System;

namespace Headless
{
    /// <summary>
    /// A numbered line. Tap runs on the UI thread; Question, when set, is printed on tap and the
    /// next input line goes to Answer (false: not a valid answer).
    /// </summary>
    internal sealed class ScreenItem
    {
        public string Text { get; set; }

        public Action Tap { get; set; }

        public Action<string> Type { get; set; }

        public string Question { get; set; }

        public Func<string, bool> Answer { get; set; }

        /// <summary>
        /// "swipe N direction": the view's swipe recognisers of that direction, when it has any.
        /// </summary>
        public Action<Xamarin.Forms.SwipeDirection> Swipe { get; set; }
    }
}
