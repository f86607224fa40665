/*
 * Manages NotificationEntity records keyed by Guid. It checks for new ones and fetches them, and
 * deletes a given list of old ones. DeleteOld, PushResponse and Download each return a bool.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models.NotificationCenterEntity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface INotificationManager : IBaseSyncManager<NotificationEntity, System.Guid>
    {
        Task<bool> DeleteOld(List<NotificationEntity> objectList);

        Task<bool> IsThereAnyNew();

        Task<IEnumerable<NotificationEntity>> GetNewNotification();

        Task<bool> PushResponse();

        Task<bool> Download();
    }
}
