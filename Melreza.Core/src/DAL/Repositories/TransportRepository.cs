using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for TransportEntity rows keyed by Guid; TransportManager synchronises it, and all
    /// data access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class TransportRepository : BaseLocalRepository<TransportEntity, Guid>, ITransportRepository
    {
        public TransportRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
