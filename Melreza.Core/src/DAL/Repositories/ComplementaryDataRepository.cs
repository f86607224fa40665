using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for ComplementaryDataEntity rows keyed by Guid; ComplementaryDataManager
    /// synchronises it, and all data access comes from BaseLocalRepository over the injected
    /// ISqLite.
    /// </summary>
    public class ComplementaryDataRepository : BaseLocalRepository<ComplementaryDataEntity, Guid>, IComplementaryDataRepository
    {
        public ComplementaryDataRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
