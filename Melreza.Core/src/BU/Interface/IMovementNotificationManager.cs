/*
 * Specializes the shared notification manager for MovementNotification. It adds Negociant and
 * Sortie lists, PushOldWay as a separate push path, and Check4Update keyed by an operation id and
 * a notification id.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models.Notification;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface IMovementNotificationManager : ISanitraceNotificationManager<MovementNotification>
    {

        Task<List<MovementNotification>> GetAllNegociant();

        Task<List<MovementNotification>> GetAllSortie();

        Task<bool> PushOldWay();

        Task<bool> Check4Update(string operationId,System.Guid notificationId);
    }
}
