using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of exits from the holding (Guid key), synchronised by SortieManager.
    /// </summary>
    public interface ISortieRepository : IBaseSyncLocalRepository<SortieEntity, Guid>
    {
    }
}
