using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for FavoriEntity rows keyed by Guid; FavoriManager synchronises it, and all data
    /// access comes from BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class FavoriRepository : BaseLocalRepository<FavoriEntity, Guid>, IFavoriRepository
    {
        public FavoriRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
