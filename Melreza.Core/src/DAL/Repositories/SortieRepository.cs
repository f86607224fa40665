using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for SortieEntity rows keyed by Guid; SortieManager synchronises it, and all data
    /// access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class SortieRepository : BaseLocalRepository<SortieEntity, Guid>, ISortieRepository
    {
        public SortieRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
