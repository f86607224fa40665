// Stand-in for the Microsoft.AppCenter.Analytics package: Analytics, whose events go nowhere.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Events are accepted and dropped: nothing is kept, written or sent.
    /// </summary>
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
