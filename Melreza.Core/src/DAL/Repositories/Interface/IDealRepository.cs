using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Deal;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of purchase, sale and transport deals (Guid key), synchronised by DealManager.
    /// </summary>
    public interface IDealRepository : IBaseSyncLocalRepository<DealEntity, Guid>
    {
    }
}
