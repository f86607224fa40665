using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of weight categories (string key).
    /// </summary>
    public interface ICategoriePoidsRepository : IBaseLocalRepository<CategoriePoids, string>
    {
    }
}
