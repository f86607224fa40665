/*
 * Fetches the production-unit list as XML, parses it and stores every unit up to date through the
 * inherited sync manager. GetProductionUnit only filters what is stored, so it reflects the last
 * successful Download.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Deal;
using Melreza.Core.Service.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Production units of the operators, keyed by string and pulled from the registry.
    /// </summary>
    public class ProductionUnitManager : BaseSyncManager<ProductionUnitEntity, string>, IProductionUnitManager
    {
        public ProductionUnitManager(IProductionUnitRepository productionUnitRepository) : base(productionUnitRepository)
        {
        }

        /// <summary>
        /// Returns whether the list was fetched and stored; downloaded units are stored as up to
        /// date.
        /// </summary>
        public async Task<bool> Download()
        {
            try
            {
                ResponseEntity<ProductionUnitEntity> response = XmlParser<ResponseEntity<ProductionUnitEntity>>.
                    XmlToObject(await ApiClient.Connect(nameof(ProductionUnitEntity)), "ResponseEntity");
                // The null-safe test covers both a failed parse and a refused answer; in either
                // case nothing is stored.
                if (response?.Success != true)
                {
                    return false;
                }

                return await InsertOrUpdateAll(response.ObjectList, Enumerator.TransmitState.UpToDate);
            }
            catch (SynchronizationException ex)
            {
                // Sync errors are rethrown wrapped with this manager's name; this catch must
                // precede the general one, which would otherwise swallow them.
                throw new SynchronizationException(GetType().Name, ex);
            }
            catch (Exception ex)
            {
                // Any other error is reported and becomes false instead of being thrown.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        public async Task<List<ProductionUnitEntity>> GetProductionUnit(string operatorNumber)
        {
            // Filters in memory over every stored unit; an operator without units gives an empty
            // list, not null.
            return (await GetAll()).Where(p => p.Operator == operatorNumber).ToList();
        }
    }
}
