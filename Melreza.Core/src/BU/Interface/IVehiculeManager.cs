/*
 * Sync manager for VehiculeEntity keyed by Guid. GetAllFromUser defaults to the literal
 * "currentUser" when no operator number is given.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface IVehiculeManager : IBaseSyncManager<VehiculeEntity, System.Guid>
    {
        Task<List<VehiculeEntity>> GetAllFromUser(string numeroOperateur = "currentUser");
    }
}
