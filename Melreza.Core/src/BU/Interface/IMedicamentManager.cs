/*
 * Searches MedicamentEntity records by a free-text query and returns the matches as a sequence.
 */
using Melreza.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface IMedicamentManager
    {
        Task<IEnumerable<MedicamentEntity>> Search(string query);
    }
}
