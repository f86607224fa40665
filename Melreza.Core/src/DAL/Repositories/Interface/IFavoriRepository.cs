using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;
using System;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of saved contacts (favourites) (Guid key), synchronised by FavoriManager.
    /// </summary>
    public interface IFavoriRepository : IBaseSyncLocalRepository<FavoriEntity, Guid>
    {
    }
}
