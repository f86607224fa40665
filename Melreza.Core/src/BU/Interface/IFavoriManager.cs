/*
 * Declares the operations on FavoriEntity records keyed by Guid, on top of the shared sync
 * manager. It covers reads with or without child data, searches filtered by two user types, and
 * lookups by operator number or notification id. Download and Push return bools.
 */
using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Enum;

namespace Melreza.Core.BU.Interface
{
    public interface IFavoriManager : IBaseSyncManager<FavoriEntity, System.Guid>
    {
        Task<IEnumerable<FavoriEntity>> GetAllWithChildren(bool showNonActive);

        Task<FavoriEntity> GetOne(string numero_operateur);

        Task<List<FavoriEntity>> Search(string query, Enumerator.UserType userType, Enumerator.UserType userType2);

        Task<FavoriEntity> GetByNotificationId(System.Guid notificationId);

        /// <summary>
        /// GetChildren returns no value, so any child data can reach the caller only through the
        /// favori instance passed in.
        /// </summary>
        Task GetChildren(FavoriEntity favori);

        Task<FavoriEntity> SearchForOne(string numeroOperateur, Enumerator.UserType userType, Enumerator.UserType userType2);

        Task<FavoriEntity> DownloadOne(string numeroOperateur);

        /// <summary>
        /// This overload of SearchForOne takes no user types.
        /// </summary>
        Task<FavoriEntity> SearchForOne(string numeroOperateur);

        Task<bool> Download();

        /// <summary>
        /// Sends the favourites with their herds, sites and vehicles.
        /// </summary>
        Task<bool> Push();
    }
}
