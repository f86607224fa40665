/*
 * Shows a modal progress dialog while herd records and, for each herd, their animal lists are
 * downloaded through managers resolved from the Autofac container. It then fetches the current
 * user and pushes the root menu page modally on the main thread. The constructor starts the load
 * on a background task, so DoLoad and DownloadMelreza update the shared dialog's title and
 * percentage off the UI thread. Download failures show a toast, exceptions are also posted to the
 * event handler service, and the dialog is hidden in every case.
 */
using System;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.Pages.MenuPages;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace Melreza.Core.Views.Pages.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingPage : ContentPage
	{
        UserEntity _user;
        IProgressDialog _progress;

        public LoadingPage()
        {
            InitializeComponent();

            // Created before the background load starts, since DoLoad and DownloadMelreza both
            // write to this dialog.
            _progress = Acr.UserDialogs.UserDialogs.Instance.Progress(AppResources.AlertDataLoading, null, null, true, MaskType.Black);
            Task.Run(() => DoLoad());
        }

        /// <summary>
        /// Reached through Device.BeginInvokeOnMainThread because navigation must run on the UI
        /// thread, while DoLoad runs on a pool thread.
        /// </summary>
        async void LoadMenu()
        {
            await Navigation.PushModalAsync(new RootPage());
        }

        async Task DoLoad()
        {
            try
            {
                _progress.Show();


                await DownloadMelreza();

                _user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
                _progress.PercentComplete = 100;
                Device.BeginInvokeOnMainThread(LoadMenu);

            }
            catch (Exception ex)
            {
                // An exception here is reported and a notice is shown; the menu is never opened, so
                // the user stays on the splash page.
                UserDialogs.Instance.Toast(AppResources.AlertErreurServeur, new TimeSpan(0, 0, 5));
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                _progress.Hide();
            }
        }

        /// <summary>
        /// Returns true only when the herd list and every herd's animal list downloaded. Progress
        /// is set to 10 before the herd request and 20 after it, then rises to 30 on success, then
        /// adds 10 per herd plus 10 more when that herd's animals arrive, so two fully loaded herds
        /// reach 70.
        /// </summary>
        async Task<bool> DownloadMelreza()
        {
            var troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
            var melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
            var successfullyGotAllMelreza = true;

            _progress.PercentComplete = 10;
            ResponseEntity<TroupeauEntity> responseEntityTroupeau = await troupeauManager.Download();
            _progress.PercentComplete = 20;
            if (responseEntityTroupeau.Success == true)
            {
                _progress.Title = AppResources.AlertChargementTroupeau + " (" + responseEntityTroupeau.ObjectList.Count + ")";
                _progress.PercentComplete += 10;
                foreach (TroupeauEntity troupeau in responseEntityTroupeau.ObjectList)
                {
                    ResponseEntity<MelrezaEntity> responseEntityMelreza = await melrezaManager.Download(troupeau.Id);
                    _progress.PercentComplete += 10;
                    if (responseEntityMelreza.Success == true)
                    {
                        // Animals are attached to their herd entity; a herd whose download fails
                        // is left unchanged, and the loop moves on to the next herd.
                        troupeau.MelrezaList = responseEntityMelreza.ObjectList;
                        _progress.Title = AppResources.AlertChargementDesBovins + " (" + troupeau.MelrezaList.Count + ")";
                        _progress.PercentComplete += 10;
                    }
                    else
                    {
                        successfullyGotAllMelreza = false;
                    }
                }
            }
            // A failed herd list download or any failed animal download shows the notice.
            if ((successfullyGotAllMelreza == false) || (responseEntityTroupeau.Success == false))
            {
                UserDialogs.Instance.Toast(AppResources.AlertErreurServeur, new TimeSpan(0, 0, 5));
            }
            return successfullyGotAllMelreza = successfullyGotAllMelreza && responseEntityTroupeau.Success;
        }
    }
}
