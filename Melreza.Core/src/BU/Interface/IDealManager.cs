using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models.Deal;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Sales, purchases and transport requests keyed by Guid, exchanged as JSON with the common
    /// API.
    /// </summary>
    public interface IDealManager : IBaseSyncManager<DealEntity, Guid>
    {
        /// <summary>
        /// Without a user, the current user decides the deal types.
        /// </summary>
        Task<bool> DefineDealType(List<DealEntity> objectList, UserEntity user = null);

        /// <summary>
        /// Deletes the local deals whose date is past.
        /// </summary>
        Task<bool> Doom();

        Task<bool> Download(Guid id);

        Task<List<DealEntity>> GetAllPurchaseArchived();

        Task<List<DealEntity>> GetAllPurchaseForMe();

        Task<List<DealEntity>> GetAllSaleArchived();

        Task<List<DealEntity>> GetAllSaleForMe();

        Task<List<DealEntity>> GetAllTransportRequestArchived();

        Task<IEnumerable<DealEntity>> GetAllWithChildren();

        /// <summary>
        /// Reads the deal named in a scanned QR text, locally or else from the server.
        /// </summary>
        Task<DealEntity> LoadFromQr(string text);
    }
}
