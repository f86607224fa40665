using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of vehicles (Guid key).
    /// </summary>
    public interface IVehiculeRepository : IBaseSyncLocalRepository<VehiculeEntity, Guid>
    {
    }
}
