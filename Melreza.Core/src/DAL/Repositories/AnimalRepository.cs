using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification.SubEntity;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for Animal rows keyed by Guid; all data access comes from BaseLocalRepository
    /// over the injected ISqLite.
    /// </summary>
    public class AnimalRepository : BaseLocalRepository<Animal, Guid>, IAnimalRepository
    {
        public AnimalRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
