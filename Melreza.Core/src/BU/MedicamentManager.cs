using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using System.Collections.Generic;
using System.Threading.Tasks;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Manager for Medicament Entity
    /// </summary>
    public class MedicamentManager : IMedicamentManager
    {
        /// <summary>
        /// Search for Medicament with the given query
        /// </summary>
        /// <param name="query">The query</param>
        /// <returns>A list of <see cref="MedicamentEntity"/> that contain the query in their name</returns>
        public async Task<IEnumerable<MedicamentEntity>> Search(string query)
        {
            // The query is passed as the second Connect argument with GET; the manager does no
            // encoding or validation of it here.
            var resp = await ApiClient.Connect<ResponseEntity<MedicamentEntity>>("SearchMedicament/", query, Method.GET);
            // A null response, such as a failed call, gives an empty list, so callers never get
            // null.
            if (resp != null)
            {
                return resp.ObjectList;
            }
            
            return new List<MedicamentEntity>();
        }
    }
}
