using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for MelrezaEntity rows keyed by string; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class MelrezaRepository : BaseLocalRepository<MelrezaEntity, string>, IMelrezaRepository
    {
        public MelrezaRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
