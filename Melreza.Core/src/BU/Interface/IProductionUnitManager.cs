/*
 * Sync manager for ProductionUnitEntity, keyed by a string rather than a Guid. It adds Download
 * and a list of units per operator number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models.Deal;

namespace Melreza.Core.BU.Interface
{
    public interface IProductionUnitManager : IBaseSyncManager<ProductionUnitEntity, string>
    {
        Task<bool> Download();

        Task<List<ProductionUnitEntity>> GetProductionUnit(string operatorNumber);
    }
}
