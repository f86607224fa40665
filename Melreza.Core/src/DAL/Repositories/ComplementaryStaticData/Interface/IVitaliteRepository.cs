using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of vitality options (string key).
    /// </summary>
    public interface IVitaliteRepository : IBaseLocalRepository<Vitalite, string>
    {
    }
}
