using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for LotEntity rows keyed by Guid; LotManager synchronises it, and all data
    /// access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class LotRepository : BaseLocalRepository<LotEntity, Guid>, ILotRepository
    {
        public LotRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
