using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for QueueEntity rows keyed by Guid; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class QueueRepository : BaseLocalRepository<QueueEntity, Guid>, IQueueRepository
    {
        public QueueRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
