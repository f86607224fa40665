using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for NotificationSpanEntity rows keyed by Guid; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class NotificationSpanRepository : BaseLocalRepository<NotificationSpanEntity, Guid>, INotificationSpanRepository
    {
        public NotificationSpanRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
