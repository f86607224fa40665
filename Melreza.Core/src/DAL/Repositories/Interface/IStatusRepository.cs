using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of herd health statuses (string key).
    /// </summary>
    public interface IStatusRepository : IBaseLocalRepository<StatusEntity, string>
    {
    }
}
