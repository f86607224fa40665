using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Deal;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for DealMelrezaEntity rows keyed by string; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class DealMelrezaRepository : BaseLocalRepository<DealMelrezaEntity, string>, IDealMelrezaRepository
    {
        public DealMelrezaRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
