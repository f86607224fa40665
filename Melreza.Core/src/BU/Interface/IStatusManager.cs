/*
 * Downloads and stores StatusEntity records, either in a batch for a list of herds or singly by id
 * or melreza. It also downloads an immobility status by melreza, troupeau and a date string.
 */
using SyneRex.CoreShared.Common.Enum;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    public interface IStatusManager
    {
        /// <summary>
        /// T appears in no parameter, so callers must always name it explicitly, as in
        /// Download&lt;SomeType&gt;(list).
        /// </summary>
        Task<bool> Download<T>(List<TroupeauEntity> troupeauList);

        Task<StatusEntity> Download<T>(string id);

        Task<StatusEntity> DownloadOne(string melreza);

        Task<StatusEntity> GetOne(string id);

        /// <summary>
        /// The transmit state defaults to TransmitState.True; pass another value to store with a
        /// different state.
        /// </summary>
        Task<bool> InsertOrUpdateAsync(StatusEntity entity, Enumerator.TransmitState state = Enumerator.TransmitState.True);

        Task<bool> InsertOrUpdateAsync(IEnumerable<StatusEntity> entityList,Enumerator.TransmitState state= Enumerator.TransmitState.True);

        Task<bool> DownloadOneImmobilityStatus(string melreza, string troupeau, string date);
    }
}
