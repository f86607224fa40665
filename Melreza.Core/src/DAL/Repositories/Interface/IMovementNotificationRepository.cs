using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of movement notifications (Guid key), synchronised by MovementNotificationManager.
    /// </summary>
    public interface IMovementNotificationRepository : IBaseSyncLocalRepository<MovementNotification, Guid>
    {
    }
}
