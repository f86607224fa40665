using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of tag replacement requests (Guid key), synchronised by RetagManager.
    /// </summary>
    public interface IRetagRepository : IBaseSyncLocalRepository<RetagEntity, Guid>
    {
    }
}
