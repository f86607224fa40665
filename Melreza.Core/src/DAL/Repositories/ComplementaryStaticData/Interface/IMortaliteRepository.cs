using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of mortality options (string key).
    /// </summary>
    public interface IMortaliteRepository : IBaseLocalRepository<Mortalite, string>
    {
    }
}
