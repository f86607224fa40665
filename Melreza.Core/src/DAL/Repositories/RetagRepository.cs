using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for RetagEntity rows keyed by Guid; RetagManager synchronises it, and all data
    /// access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class RetagRepository : BaseLocalRepository<RetagEntity, Guid>, IRetagRepository
    {
        public RetagRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
