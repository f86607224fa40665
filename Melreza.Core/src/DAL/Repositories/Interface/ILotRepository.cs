using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of named groups of animals (Guid key), synchronised by LotManager.
    /// </summary>
    public interface ILotRepository : IBaseSyncLocalRepository<LotEntity, Guid>
    {
    }
}
