using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Establishments of the favourite contacts, keyed by string.
    /// </summary>
    public interface IEtablissementManager : IBaseSyncOneWayManager<EtablissementEntity, string>
    {
        /// <summary>
        /// Fetches an operator's establishments from the registry without saving them; null when
        /// the call failed.
        /// </summary>
        Task<List<EtablissementEntity>> DownloadFromFavori(string numero_Operateur);

        /// <summary>
        /// Reads only local data.
        /// </summary>
        Task<List<EtablissementEntity>> GetFromFavori(string numero_Operateur);
    }
}
