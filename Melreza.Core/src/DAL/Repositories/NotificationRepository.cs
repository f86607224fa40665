using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for NotificationEntity rows keyed by Guid; NotificationManager synchronises it,
    /// and all data access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class NotificationRepository : BaseLocalRepository<NotificationEntity, Guid>, INotificationRepository
    {
        public NotificationRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
