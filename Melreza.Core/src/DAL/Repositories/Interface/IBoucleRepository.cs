using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of ear tags keyed by barcode (string key).
    /// </summary>
    public interface IBoucleRepository : IBaseLocalRepository<BoucleEntity, string>
    {
    }
}
