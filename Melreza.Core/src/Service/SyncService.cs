/*
 * Pulls data from the server through managers resolved from the Autofac container and reports
 * progress and outcome to the user. DoSync runs the full sequence: complementary static data,
 * billing lists, notifications, production units, herds with their cattle, lots and exits, then
 * extra statuses for the herds that DownloadMelreza returned. SoftSyncky refreshes only herds,
 * cattle counts and lots. Progress is shared through the LoadingInfo resolved from the container:
 * the step helpers set its Total, Percent and Process, and DoSync clears its IsLoading when it
 * ends. The static DownloadAffiliation swaps the application's resource theme based on the first
 * stored herd's affiliation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Service.Interface;
using Melreza.Core.ViewModels;
using Acr.UserDialogs;
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.Themes;
using SyneRex.CoreShared.Services;
using Xamarin.Forms;

namespace Melreza.Core.Service
{
    public class SyncService : ISyncService
    {
        /// <summary>
        /// Downloads herds, then downloads each herd's cattle and stores the count on the herd
        /// through SetNombreAnimal, then downloads lots. The returned flag combines only the
        /// per-herd cattle results; the lot download's result is not part of it.
        /// </summary>
        public async Task<bool> SoftSyncky()
        {
            var success = true;

            var troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
            var responseEntityTroupeau = await troupeauManager.Download();
            if (responseEntityTroupeau.Success)
            {
                foreach (var troupeau in responseEntityTroupeau.ObjectList)
                {
                    // The cattle count is read whatever the response's Success value, so a
                    // response must carry an ObjectList even when it reports failure.
                    var response = await AppContainer.Container.Resolve<IMelrezaManager>().Download(troupeau.Id);
                    await troupeauManager.SetNombreAnimal(troupeau.Id, response.ObjectList.Count);
                    // Once any herd fails, the flag stays false, but the loop still processes the
                    // remaining herds.
                    success &= response.Success;
                }
            }

            await DownLoadLot();            
            return success;
        }

        /// <summary>
        /// Returns true only when every download step reported success; the status download and the
        /// completion toast run only on that full success.
        /// </summary>
        public async Task<bool> DoSync()
        {
            try
            {
                // The & in each &= does not short-circuit, so every later step still runs after an
                // earlier one fails; only the overall flag records the failure.
                var success = true;

                success &= await DownloadComplementaryStaticData();

                //Récupération des facturations dont ma cooperative est elligible
                success &= await DownloadFacturationList();

                success &= await AppContainer.Container.Resolve<INotificationManager>().Download();

                success &= await AppContainer.Container.Resolve<IProductionUnitManager>().Download();

                // DownloadMelreza returns the herds with their cattle attached, or null when the
                // herd download failed; this list is later handed to DownloadStatus.
                var all = await DownloadMelreza();
                // Si le téléchargement d'un des téléchargement a échoué
                success &= all != null;

                success &= await DownLoadLot();

                success &= await DownloadSortie();

                // A separate flag lets a failed status download suppress the completion toast
                // without changing the value returned to the caller.
                var statusOk = success;
                if (statusOk)
                    statusOk = await DownloadStatus(all);

                if (statusOk)
                    UserDialogs.Instance.Toast(AppResources.AlertSyncOver);
                return success;
            }
            catch (SynchronizationException)
            {
                // A SynchronizationException from any step skips the remaining steps and shows the
                // partial-failure toast without reporting the exception.
                UserDialogs.Instance.Toast(AppResources.AlertSyncPartialyFailed);
                return false;
            }
            catch (Exception e)
            {
                // Any other exception is posted for reporting and the sync counts as failed.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
            finally
            {
                // Runs on every exit path, including both catches, so the loading indicator is
                // cleared however the sync ends.
                AppContainer.Container.Resolve<LoadingInfo>().IsLoading = false;
            }
        }

        /// <summary>
        /// Picks the theme from the first stored herd's affiliation and applies that theme's
        /// StatusBarColor to the platform status bar. Exceptions are swallowed, so with no herd
        /// stored the null herd throws before any dictionary is touched and the current theme stays
        /// in place.
        /// </summary>
        public static async Task DownloadAffiliation()
        {
            try
            {
                var troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
                var TroupeauDTOList = await troupeauManager.GetAll();
                var troupeau = TroupeauDTOList.FirstOrDefault();
                var affiliation = await troupeauManager.GetAffiliation(troupeau.Id);

                // Only this exact value selects the Velvalin theme; any other affiliation,
                // including null, gets the Ralvatec theme.
                if (affiliation == "VELVALIN")
                {
                    var mergedDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
                    if (mergedDictionaries != null)
                    {
                        // Clearing before adding leaves the chosen theme as the only merged
                        // dictionary, so no resources from the previous theme remain.
                        mergedDictionaries.Clear();
                        var velvalinTheme = new VelvalinTheme();
                        mergedDictionaries.Add(velvalinTheme);
                        // The StatusBarColor entry is cast to Color, so the theme must define that
                        // key with a Color value.
                        DependencyService.Get<IStatusBarPlatformSpecific>().SetStatusBarColor((Color)(velvalinTheme["StatusBarColor"]));
                    }
                }
                else
                {
                    var mergedDictionaries = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
                    if (mergedDictionaries != null)
                    {
                        mergedDictionaries.Clear();
                        var ralvatecTheme = new RalvatecTheme();
                        mergedDictionaries.Add(ralvatecTheme);
                        DependencyService.Get<IStatusBarPlatformSpecific>().SetStatusBarColor((Color)(ralvatecTheme["StatusBarColor"]));
                    }
                }

            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Resets the shared progress to 0 of 100 under the lowercased label, then runs the
        /// download. Afterwards it sets the progress to complete whatever the result.
        /// </summary>
        private async Task<bool> DownloadComplementaryStaticData()
        {
            var loadingInfo = AppContainer.Container.Resolve<LoadingInfo>();
            loadingInfo.Total = 100;
            loadingInfo.Percent = 0;
            loadingInfo.Process = AppResources.LabelDonneesComplementaires.ToLower();
            var result = await AppContainer.Container.Resolve<IComplementaryStaticDataManager>().Download();
            loadingInfo.Percent = loadingInfo.Total;
            return result;
        }

        /// <summary>
        /// télécharge tout les renseignement nécessaire pour les bovins.
        /// </summary>
        /// <returns>The herds with their cattle, or null if the herds could not be downloaded.</returns>
        private async Task<List<TroupeauEntity>> DownloadMelreza()
        {
            var troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
            var melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
            var responseEntityTroupeau = await troupeauManager.Download();


            var successfullyGotAllMelreza = false;
            // When the herd download succeeds, each herd gets its cattle attached and the same
            // list is returned, even if some cattle downloads reported failure.
            if (responseEntityTroupeau.Success)
            {
                foreach (var troupeau in responseEntityTroupeau.ObjectList)
                {
                    var melrezaResponseEntity = await melrezaManager.Download(troupeau.Id);
                    successfullyGotAllMelreza &= melrezaResponseEntity.Success;
                    var nbAnimaux = melrezaResponseEntity.ObjectList.Count;
                    // The cattle are stored on the herd object itself, which is how DownloadStatus
                    // later receives them.
                    troupeau.MelrezaList = melrezaResponseEntity.ObjectList;
                }
                return responseEntityTroupeau.ObjectList;
            }
            else if (!successfullyGotAllMelreza || !responseEntityTroupeau.Success)
            {
                // Reached only when the herd download failed; the user must press OK on the alert
                // before null is returned.
                await UserDialogs.Instance.AlertAsync(AppResources.AlertSyncPartiallyFailed, "", AppResources.BoutonOk);
            }

            return null;
        }

        /// <summary>
        /// Uses the same progress pattern as DownloadComplementaryStaticData. The percent is forced
        /// to 100 after the lot download whatever it returned.
        /// </summary>
        private async Task<bool> DownLoadLot()
        {
            AppContainer.Container.Resolve<LoadingInfo>().Total = 100;
            AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
            AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.LabelLots.ToLower();
            var result = await AppContainer.Container.Resolve<ILotManager>().Download();
            AppContainer.Container.Resolve<LoadingInfo>().Percent = 100;
            return result;
        }

        // ReSharper disable once UnusedMember.Local
        private async Task DownloadTroupeau()
        {
            // Sets the loading Text rather than Process and Percent, and discards the download
            // result.
            AppContainer.Container.Resolve<LoadingInfo>().Text = AppResources.AlertChargementTroupeau;
            await AppContainer.Container.Resolve<ITroupeauManager>().Download();
        }

        private async Task<bool> DownloadSortie()
        {
            var result = await AppContainer.Container.Resolve<ISortieManager>().Download();
            return result;
        }

        private async Task<bool> DownloadFacturationList()
        {
            var result = await AppContainer.Container.Resolve<IUserFacturationListManager>().Download();
            return result;
        }

        /// <summary>
        /// Télécharge les états additionnelle pour les troupeaux et les bovins.
        /// </summary>
        /// <param name="troupeauList"></param>
        /// <returns>True if all Status were correctly downloaded else false.</returns>
        private async Task<bool> DownloadStatus(List<TroupeauEntity> troupeauList)
        {
            // DoSync calls this only after every earlier step succeeded, which includes the herd
            // list being non-null. On success a five-second toast confirms that all statuses are
            // up to date.
            var result = await AppContainer.Container.Resolve<IStatusManager>().Download<MelrezaEntity>(troupeauList);
            if (result)
                UserDialogs.Instance.Toast(AppResources.AlertToutLesStatusSontÀJour, TimeSpan.FromSeconds(5));
            return result;
        }
    }
}
