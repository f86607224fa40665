using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for FoodChainNotification rows keyed by Guid; FoodChainNotificationManager
    /// synchronises it, and all data access comes from BaseLocalRepository over the injected
    /// ISqLite.
    /// </summary>
    public class FoodChainNotificationRepository : BaseLocalRepository<FoodChainNotification, Guid>, IFoodChainNotificationRepository
    {
        public FoodChainNotificationRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
