/*
 * A local repository for ColostrumDelay entities with string keys, exposed as IColostrumDelai. It
 * only passes its ISqLite to the BaseLocalRepository constructor.
 */
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData
{
    class ColostrumDelaiRepository : BaseLocalRepository<ColostrumDelay, string>, IColostrumDelai
    {
        public ColostrumDelaiRepository(ISqLite sqLite) : base(sqLite)
        {
        }
    }
}
