/*
 * Handles int-keyed audit entities purely through the shared base manager, passing it the injected
 * repository, and adds no members.
 */
using SyneRex.CoreShared.Managers;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.BU
{
    public class AuditManager: BaseManager<AuditEntity, int>, IAuditManager
    {
        public AuditManager(IAuditRepository auditRepository) : base(auditRepository)
        {

        }
    }
}
