using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of bovine records keyed by ear number (string key).
    /// </summary>
    public interface IMelrezaRepository : IBaseLocalRepository<MelrezaEntity, string>
    {
    }
}
