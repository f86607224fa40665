using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Deal;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for ProductionUnitEntity rows keyed by string; ProductionUnitManager synchronises
    /// it, and all data access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class ProductionUnitRepository : BaseLocalRepository<ProductionUnitEntity, string>, IProductionUnitRepository
    {
        public ProductionUnitRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
