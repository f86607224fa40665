using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for NotificationResponseEntity rows keyed by Guid; NotificationResponseManager
    /// synchronises it, and all data access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class NotificationResponseRepository : BaseLocalRepository<NotificationResponseEntity, Guid>, INotificationResponseRepository
    {
        public NotificationResponseRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
