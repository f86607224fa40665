/*
 * Downloads disinfectant records from the remote API as XML, parses them into a response entity
 * and saves them through the repository given to the base manager. Failures are reported to the
 * exception service and turned into a false result.
 */
using Autofac;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using System;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.BU
{
    public class DisinfectantManager : BaseSyncOneWayManager<DisinfectantEntity, int>, IDisinfectantManager
    {
        public DisinfectantManager(IDisinfectantRepository disinfectantRepository) : base(disinfectantRepository) { }

        public async Task<bool> Download()
        {
            try
            {
                ResponseEntity<DisinfectantEntity> response = XmlParser<ResponseEntity<DisinfectantEntity>>.
                    XmlToObject(await ApiClient.Connect("DisinfectantEntity"), "ResponseEntity");
                bool result = response.Success;
                // The non-short-circuit & always runs InsertOrUpdateAll, even when Success is
                // false, and the result is true only when both the response and the save succeed.
                result = result & await InsertOrUpdateAll(response.ObjectList);
                return result;
            }
            catch (Exception e)
            {
                // Exceptions are posted and not rethrown, so callers see any failure as false.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }
    }
}
