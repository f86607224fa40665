using System;
using System.Threading.Tasks;

namespace SyneRex.CoreShared.Logger
{
    /// <summary>
    /// Sends a log message asynchronously, optionally with an exception.
    /// </summary>
    public interface IMobileApiLog
    {
        Task SendLogAsync(string message, Exception ex = null);
    }
}
