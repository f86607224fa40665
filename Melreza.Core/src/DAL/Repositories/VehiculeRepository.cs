/*
 * A local repository for VehiculeEntity keyed by Guid. It only passes its ISqLite to the
 * BaseLocalRepository constructor.
 */
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    public class VehiculeRepository : BaseLocalRepository<VehiculeEntity, Guid>, IVehiculeRepository
    {
        public VehiculeRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
