/*
 * Both methods call App Center Analytics at once and hand back a task that has already completed,
 * so awaiting them adds no delay. A handled exception goes out as one event named
 * HandledException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Microsoft.AppCenter.Analytics;

namespace SyneRex.CoreShared.Logger
{
    /// <summary>
    /// Sends events and handled exceptions to App Center Analytics; an exception also goes to the
    /// trace log with the place it was caught.
    /// </summary>
    public class AppCenterEventHandlerService : IAppCenterEventHandlerService
    {
        public Task TrackEvent(string eventName, Dictionary<string, string> properties)
        {
            Analytics.TrackEvent(eventName, properties);
            return Task.CompletedTask;
        }

        public Task PostExceptionAsync(Exception ex, string customData = null, IDictionary<string, string> param = null, [CallerFilePath] string callerFilePath = default, [CallerLineNumber] int callerLineNumber = default, [CallerMemberName] string callerName = default)
        {
            // The caller's dictionary is copied, so it is left unchanged. The three fixed keys
            // overwrite any entries of the same name, and Caller reads like "path/Foo.cs:42 Bar",
            // filled in at the call site.
            var properties = new Dictionary<string, string>(param ?? new Dictionary<string, string>())
            {
                ["Exception"] = ex?.ToString(),
                ["CustomData"] = customData,
                ["Caller"] = $"{callerFilePath}:{callerLineNumber} {callerName}"
            };
            Trace.WriteLine($"{properties["Caller"]}: {ex}");
            Analytics.TrackEvent("HandledException", properties);
            return Task.CompletedTask;
        }
    }
}
