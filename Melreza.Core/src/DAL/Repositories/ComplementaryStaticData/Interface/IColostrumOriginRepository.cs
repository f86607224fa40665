using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of colostrum origins (string key).
    /// </summary>
    public interface IColostrumOriginRepository : IBaseLocalRepository<ColostrumOrigin, string>
    {
    }
}
