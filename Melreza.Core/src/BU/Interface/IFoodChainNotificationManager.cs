/*
 * Extends the shared notification manager for FoodChainNotification with separate Abattoir and
 * Negociant lists and treatment lookups per notification id. PushOldWay gives a second push path.
 * Check4Update pairs an operation id with a notification id.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface
        IFoodChainNotificationManager : ISanitraceNotificationManager<FoodChainNotification>
    {
        Task<List<FoodChainNotification>> GetAllAbattoir();

        Task<List<FoodChainNotification>> GetAllNegociant();

        Task<List<Treatment>> GetTreatment(System.Guid notificationId);

        Task<List<FoodChainNotification>> SortItAllOut(FoodChainNotification notification);

        Task<bool> PushOldWay();

        Task<bool> Check4Update(string operationId,System.Guid notificationId);
    }
}
