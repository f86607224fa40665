using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of breeds (string key).
    /// </summary>
    public interface IRaceRepository : IBaseLocalRepository<Race, string>
    {
    }
}
