using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SyneRex.CoreShared.Models;

namespace SyneRex.CoreShared.Logger
{
    /// <summary>
    /// Reports analytics events and exceptions. ApiClient sends every handled request exception
    /// through PostExceptionAsync.
    /// </summary>
    public interface IAppCenterEventHandlerService
    {
        Task TrackEvent(string eventName, Dictionary<string, string> properties);

        /// <summary>
        /// The last three parameters are filled in at each call site with the caller's file, line
        /// and member name unless they are passed explicitly.
        /// </summary>
        Task PostExceptionAsync(Exception ex, string customData = null, IDictionary<string, string> param = null, [CallerFilePath] string callerFilePath = default, [CallerLineNumber] int callerLineNumber = default, [CallerMemberName] string callerName = default);
    }
}
