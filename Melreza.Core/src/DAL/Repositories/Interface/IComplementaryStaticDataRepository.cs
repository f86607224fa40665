using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of the header row of the complementary static data (string key).
    /// </summary>
    public interface IComplementaryStaticDataRepository : IBaseLocalRepository<ComplementaryStaticDataEntity, string>
    {
    }
}
