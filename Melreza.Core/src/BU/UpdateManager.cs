/*
 * Checks whether a newer release of the app's bundle is published and opens the store page for it.
 * IsUpdateAvailable needs a network connection and asks the API for the last release of the bundle
 * id given by the update service. It then compares that release's version code with the local
 * build number. Any exception is posted to the event handler service and read as no update.
 * GoToStore passes the current resource culture's language to the update service.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Interface;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    public class UpdateManager : IUpdateManager
    {
        #region Attributs

        private IUpdateService _updateOverseerService;
        private IBuildNumberProvider _buildNumberProvider;

        #endregion

        #region Constructors

        public UpdateManager(
            IUpdateService updateOverseerService,
            IBuildNumberProvider buildNumberProvider)
        {
            _updateOverseerService = updateOverseerService;
            _buildNumberProvider = buildNumberProvider;
        }

        #endregion

        #region Custom methods

        public async Task<bool> IsUpdateAvailable()
        {
            try
            {
                // When offline, no request is made and the method returns false.
                if (CrossConnectivity.Current.IsConnected)
                {
                    var updateResult = await ApiClient.Connect<ResponseEntity<BundleEntity>>("ReleaseEntity/GetLast/" + this._updateOverseerService.GetBundleId(), "");
                    // Only the first release of the first returned entity is compared; for
                    // example, a remote VersionCode of 42 against local build 41 gives true, and
                    // an equal or lower code gives false.
                    if (updateResult != null && updateResult.Success && updateResult.ObjectList.Any() && updateResult.ObjectList[0].ReleaseList.Any())
                        return updateResult.ObjectList[0].ReleaseList[0].VersionCode > this._buildNumberProvider.GetBuildNumber();
                }

                return false;
            }
            catch (Exception ex)
            {
                // Post exception
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                // An error is reported and then treated like "no update".
                return false;
            }
        }

        public void GoToStore()
        {
            // The two-letter ISO code is lowercased, so a French culture sends "fr".
            this._updateOverseerService.GoToStore(Localisation.AppResources.Culture.TwoLetterISOLanguageName.ToLower());
        }

        #endregion
    }
}
