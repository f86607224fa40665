using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of VeauxPis options (string key).
    /// </summary>
    public interface IVeauxPisRepository : IBaseLocalRepository<VeauxPis, string>
    {
    }
}
