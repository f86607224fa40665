/*
 * Sync manager for TransportEntity keyed by Guid. It adds a Delete that takes the whole entity and
 * a Download, both returning bools.
 */
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    public interface ITransportManager : IBaseSyncManager<TransportEntity, System.Guid>
    {
        Task<bool> Delete(TransportEntity transport);

        Task<bool> Download();
    }
}
