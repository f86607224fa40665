using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of weight types (string key).
    /// </summary>
    public interface ITypePoidsRepository : IBaseLocalRepository<TypePoids, string>
    {
    }
}
