using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification.Response;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for MessageSanitrace rows keyed by Guid; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class MessageSanitraceRepository : BaseLocalRepository<MessageSanitrace, Guid>, IMessageSanitraceRepository
    {
        public MessageSanitraceRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
