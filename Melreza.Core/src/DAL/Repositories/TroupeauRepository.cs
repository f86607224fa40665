using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for TroupeauEntity rows keyed by the herd number; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class TroupeauRepository : BaseLocalRepository<TroupeauEntity, string>, ITroupeauRepository
    {
        public TroupeauRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
