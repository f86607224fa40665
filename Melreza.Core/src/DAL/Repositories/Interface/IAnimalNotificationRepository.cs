using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of animal notifications (Guid key), synchronised by AnimalNotificationManager.
    /// </summary>
    public interface IAnimalNotificationRepository : IBaseSyncLocalRepository<AnimalNotification, Guid>
    {
    }
}
