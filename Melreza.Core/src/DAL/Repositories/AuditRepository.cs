using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for AuditEntity rows keyed by int; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class AuditRepository : BaseLocalRepository<AuditEntity, int>, IAuditRepository
    {
        public AuditRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
