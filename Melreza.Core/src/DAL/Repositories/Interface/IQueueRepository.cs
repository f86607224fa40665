using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of submissions waiting to be sent (Guid key).
    /// </summary>
    public interface IQueueRepository : IBaseLocalRepository<QueueEntity, Guid>
    {
    }
}
