using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of herds (string key: the herd number).
    /// </summary>
    public interface ITroupeauRepository : IBaseLocalRepository<TroupeauEntity, string>
    {
    }
}
