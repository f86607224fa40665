using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for MovementNotification rows keyed by Guid; MovementNotificationManager
    /// synchronises it, and all data access comes from BaseLocalRepository over the injected
    /// ISqLite.
    /// </summary>
    public class MovementNotificationRepository : BaseLocalRepository<MovementNotification, Guid>, IMovementNotificationRepository
    {
        public MovementNotificationRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
