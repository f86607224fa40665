using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of the answers to notices of the notification centre (Guid key), synchronised by
    /// NotificationResponseManager.
    /// </summary>
    public interface INotificationResponseRepository : IBaseSyncLocalRepository<NotificationResponseEntity, Guid>
    {
    }
}
