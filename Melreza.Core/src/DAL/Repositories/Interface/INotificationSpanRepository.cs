using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of text fragments of notice paragraphs (Guid key).
    /// </summary>
    public interface INotificationSpanRepository : IBaseLocalRepository<NotificationSpanEntity, Guid>
    {
    }
}
