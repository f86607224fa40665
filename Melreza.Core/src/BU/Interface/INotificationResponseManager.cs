/*
 * Stores NotificationResponseEntity records keyed by Guid. GenerateResponse takes a whole list of
 * NotificationEntity and returns a bool, while GetByNotificationId returns one response for one
 * notification id.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models.NotificationCenterEntity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface INotificationResponseManager : IBaseSyncManager<NotificationResponseEntity, System.Guid>
    {
        Task<bool> GenerateResponse(List<NotificationEntity> notificationList);

        Task<NotificationResponseEntity> GetByNotificationId(System.Guid notificationId);
    }
}
