using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.NotificationCenterEntity;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of paragraphs of notices (Guid key).
    /// </summary>
    public interface INotificationParagraphRepository : IBaseLocalRepository<NotificationParagraphEntity, Guid>
    {
    }
}
