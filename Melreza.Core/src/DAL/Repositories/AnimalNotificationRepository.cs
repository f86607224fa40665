using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for AnimalNotification rows keyed by Guid; AnimalNotificationManager
    /// synchronises it, and all data access comes from BaseLocalRepository over the injected
    /// ISqLite.
    /// </summary>
    public class AnimalNotificationRepository : BaseLocalRepository<AnimalNotification, Guid>, IAnimalNotificationRepository
    {
        public AnimalNotificationRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
