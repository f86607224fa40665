using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData
{
    /// <summary>
    /// Local reference list of breeds keyed by a string code; behaviour is entirely inherited from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class RaceRepository : BaseLocalRepository<Race, string>, IRaceRepository
    {
        public RaceRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
