/*
 * Sync manager for SortieEntity keyed by Guid. It splits records into those from the current user
 * and those from others, and adds a Download that returns a bool.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface ISortieManager : IBaseSyncManager<SortieEntity, System.Guid>
    {
        Task<IEnumerable<SortieEntity>> GetAllFromOther();

        Task<IEnumerable<SortieEntity>> GetAllFromMe();

        Task<bool> Download();
    }
}
