using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of notices of the notification centre (Guid key), synchronised by NotificationManager.
    /// </summary>
    public interface INotificationRepository : IBaseSyncLocalRepository<NotificationEntity, Guid>
    {
    }
}
