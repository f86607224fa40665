using Melreza.Core.Models.Notification;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Registry processing status of the declarations sent.
    /// </summary>
    public interface ICeriseXmlStatusManager
    {
        /// <summary>
        /// Refreshes the stored status of every notification given.
        /// </summary>
        Task<bool> Download<T>(List<T> notificationList) where T : SanitraceNotification;
    }
}
