using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData
{
    /// <summary>
    /// Local reference list of vitality options keyed by a string code; behaviour is entirely
    /// inherited from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class VitaliteRepository : BaseLocalRepository<Vitalite, string>, IVitaliteRepository
    {
        public VitaliteRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
