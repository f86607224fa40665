using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of audit records (int key).
    /// </summary>
    public interface IAuditRepository : IBaseLocalRepository<AuditEntity, int>
    {
    }
}
