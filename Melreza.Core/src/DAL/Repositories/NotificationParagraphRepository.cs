using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for NotificationParagraphEntity rows keyed by Guid; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class NotificationParagraphRepository : BaseLocalRepository<NotificationParagraphEntity, Guid>, INotificationParagraphRepository
    {
        public NotificationParagraphRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
