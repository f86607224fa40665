using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of calving types (string key).
    /// </summary>
    public interface ITypeDeVelageRepository : IBaseLocalRepository<TypeDeVelage, string>
    {
    }
}
