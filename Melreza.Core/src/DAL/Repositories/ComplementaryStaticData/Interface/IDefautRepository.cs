using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of defect options (string key).
    /// </summary>
    public interface IDefautRepository : IBaseLocalRepository<Defaut, string>
    {
    }
}
