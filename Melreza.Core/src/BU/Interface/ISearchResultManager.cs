/*
 * Three searches that return SearchResultEntity lists: by Melreza text, by a date given as a
 * string, and by an integer id.
 */
using Melreza.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface ISearchResultManager
    {
        Task<List<SearchResultEntity>> SearchByMelreza(string text);

        /// <summary>
        /// The date arrives as a string, so its parsing is left to the implementation.
        /// </summary>
        Task<List<SearchResultEntity>> SearchByDate(string searchedDate);

        Task<List<SearchResultEntity>> SearchByIntegerId(int result);
    }
}
