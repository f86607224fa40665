/*
 * Sync manager for Treatment records keyed by Guid. GetByNotificationId returns a list, so one
 * notification can be linked to several treatments.
 */
using System.Collections.Generic;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models.Notification.SubEntity;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface ITreatmentManager : IBaseSyncManager<Treatment, System.Guid>
    {
        Task<List<Treatment>> GetByNotificationId(System.Guid notificationId);
    }
}
