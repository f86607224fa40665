using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for NaissanceEntity rows keyed by string; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class NaissanceRepository : BaseLocalRepository<NaissanceEntity, string>, INaissanceRepository
    {
        public NaissanceRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
