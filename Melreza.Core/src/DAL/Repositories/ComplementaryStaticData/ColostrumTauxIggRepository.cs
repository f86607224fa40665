/*
 * A local repository for ColostrumTauxIgg entities with string keys. It adds nothing to
 * BaseLocalRepository and only passes its ISqLite to the base constructor.
 */
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData
{
    class ColostrumTauxIggRepository : BaseLocalRepository<ColostrumTauxIgg, string>, IColostrumTauxIgg
    {
        public ColostrumTauxIggRepository(ISqLite sqLite) : base(sqLite)
        {
        }
    }
}
