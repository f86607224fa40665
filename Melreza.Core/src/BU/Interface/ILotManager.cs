using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Herd lots keyed by Guid and synced with the registry.
    /// </summary>
    public interface ILotManager : IBaseSyncManager<LotEntity, System.Guid>
    {
        /// <summary>
        /// Quarantine lots go through their own insert; the list below leaves them out.
        /// </summary>
        Task<bool> InsertQuarantineLot(LotEntity lot);

        Task<List<LotEntity>> GetAllNotInQuarantine();
        Task<bool> Download();

        /// <summary>
        /// Sends the lots with their animals, and the deleted ones.
        /// </summary>
        Task<bool> Push();
    }
}
