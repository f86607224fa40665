using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of transports (Guid key), synchronised by TransportManager.
    /// </summary>
    public interface ITransportRepository : IBaseSyncLocalRepository<TransportEntity, Guid>
    {
    }
}
