using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Notification.Response;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of messages the server returned for a notification (Guid key).
    /// </summary>
    public interface IMessageSanitraceRepository : IBaseLocalRepository<MessageSanitrace, Guid>
    {
    }
}
