using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Deal;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for DealEntity rows keyed by Guid; DealManager synchronises it, and all data
    /// access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class DealRepository : BaseLocalRepository<DealEntity, Guid>, IDealRepository
    {
        public DealRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
