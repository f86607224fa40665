using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of calving options (string key).
    /// </summary>
    public interface IVelageRepository : IBaseLocalRepository<Velage, string>
    {
    }
}
