using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of food-chain notifications (Guid key), synchronised by FoodChainNotificationManager.
    /// </summary>
    public interface IFoodChainNotificationRepository : IBaseSyncLocalRepository<FoodChainNotification, Guid>
    {
    }
}
