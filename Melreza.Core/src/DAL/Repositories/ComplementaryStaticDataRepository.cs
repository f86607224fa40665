using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for ComplementaryStaticDataEntity rows keyed by string; all data access comes
    /// from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class ComplementaryStaticDataRepository : BaseLocalRepository<ComplementaryStaticDataEntity, string>, IComplementaryStaticDataRepository
    {
        public ComplementaryStaticDataRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
