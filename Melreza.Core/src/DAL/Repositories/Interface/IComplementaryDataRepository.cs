using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of complementary birth or exit data (Guid key), synchronised by ComplementaryDataManager.
    /// </summary>
    public interface IComplementaryDataRepository : IBaseSyncLocalRepository<ComplementaryDataEntity, Guid>
    {
    }
}
