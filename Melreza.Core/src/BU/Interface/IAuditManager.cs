using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Audit records keyed by int.
    /// </summary>
    public interface IAuditManager : IBaseManager<AuditEntity, int>
    {
    }
}
