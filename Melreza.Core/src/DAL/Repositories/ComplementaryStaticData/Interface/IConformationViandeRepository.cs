using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of meat conformation classes (string key).
    /// </summary>
    public interface IConformationViandeRepository : IBaseLocalRepository<ConformationViande, string>
    {
    }
}
