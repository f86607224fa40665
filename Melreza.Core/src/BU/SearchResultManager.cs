/*
 * Runs remote searches for SearchResultEntity records by identifier, date or integer id. Each
 * public method builds an option/value path and passes it to Search. Search sends the path under
 * SearchResultEntity/SearchBy/ and returns the objects, or an empty list when the call fails or is
 * unsuccessful.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    public class SearchResultManager : ISearchResultManager
    {
        public async Task<List<SearchResultEntity>> SearchByMelreza(string text)
        {
            return (await Search($"{SearchOption.BOVINID}/{text}")).ToList();
        }

        public async Task<List<SearchResultEntity>> SearchByDate(string searchedDate)
        {
            return (await Search($"{SearchOption.DATE}/{searchedDate}")).ToList();
        }

        public async Task<List<SearchResultEntity>> SearchByIntegerId(int id)
        {
            return (await Search($"{SearchOption.ID}/{id}")).ToList();
        }

        private async Task<IEnumerable<SearchResultEntity>> Search(string query)
        {
            try
            {
                // Example: SearchByIntegerId(7) requests SearchResultEntity/SearchBy/ followed by
                // the SearchOption.ID text, a slash and 7.
                ResponseEntity<SearchResultEntity> result = await ApiClient.Connect<ResponseEntity<SearchResultEntity>>($"{nameof(SearchResultEntity)}/SearchBy/" + query);

                // A null response and a response with Success false both fall through to the empty
                // list.
                if (result?.Success == true)
                {
                    return result.ObjectList;
                }

                return new List<SearchResultEntity>();
            }
            catch (Exception ex)
            {
                await DependencyResolver.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new List<SearchResultEntity>();
            }
        }
    }
}
