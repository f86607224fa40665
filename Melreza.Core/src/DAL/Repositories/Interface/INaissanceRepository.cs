using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of birth declarations (string key).
    /// </summary>
    public interface INaissanceRepository : IBaseLocalRepository<NaissanceEntity, string>
    {
    }
}
