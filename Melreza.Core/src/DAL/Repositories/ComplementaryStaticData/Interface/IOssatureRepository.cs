using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of bone-structure options (string key).
    /// </summary>
    public interface IOssatureRepository : IBaseLocalRepository<Ossature, string>
    {
    }
}
