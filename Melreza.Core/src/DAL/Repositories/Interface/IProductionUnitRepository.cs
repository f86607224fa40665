using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Deal;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of production units (string key), synchronised by ProductionUnitManager.
    /// </summary>
    public interface IProductionUnitRepository : IBaseSyncLocalRepository<ProductionUnitEntity, string>
    {
    }
}
