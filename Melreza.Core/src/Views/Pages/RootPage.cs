/*
 * Hosts the app's side menu and detail navigation stack, and runs data synchronization when the
 * menu asks for it or when connectivity changes to connected. The constructor builds the menu
 * page, routes each menu selection to NavigateTo and subscribes to connectivity changes.
 * NavigateTo maps the selected item's target type to a page push, a popup, a sync or a logout.
 * DoSynchronize sends local data through a fixed sequence of managers. It uses the shared
 * LoadingInfo.IsLoading flag to refuse overlapping runs. Exceptions are posted to the App Center
 * event handler service instead of propagating.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Views.Pages.Accueil.Control;
using Melreza.Core.Service.Interface;
using Melreza.Core.ViewModels;
using Melreza.Core.Views.Pages.Accueil;
using Melreza.Core.Views.Pages.MenuPages;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Contact = Melreza.Core.Views.Pages.MenuPages.Contact;

namespace Melreza.Core.Views.Pages
{
    public class RootPage : MasterDetailPage
    {
        /// <summary>
        /// Kept so the handlers can clear its selection and switch its enabled state.
        /// </summary>
        MenuPage _homepage;

        public RootPage()
        {
            try
            {
                Title = "";
                _homepage = new MenuPage();
                _homepage.Menu.ItemSelected += async (sender, e) =>
                {
                    // Disabling the list while NavigateTo runs stops a second tap from starting
                    // another navigation or sync at the same time.
                    _homepage.Menu.IsEnabled = false;
                    await NavigateTo(e.SelectedItem as MasterButton);
                    _homepage.Menu.IsEnabled = true;
                };

                // Pages pushed through Detail.Navigation in NavigateTo go onto this stack, on top
                // of the home page.
                Detail = new NavigationSeed(new HomePageBase());

                Master = _homepage;

                Connectivity.ConnectivityChanged += Current_ConnectivityChanged;
            }
            catch (Exception ex)
            {
                // Constructors cannot await, so the post is fire-and-forget, and any setup step
                // after the one that threw is skipped.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return;
            }
        }

        /// <summary>
        /// An async void handler, so exceptions are caught here instead of escaping. It fires on
        /// every connectivity change but only syncs when CrossConnectivity reports a connection.
        /// </summary>
        private async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                    await DoSynchronize();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return;
            }
        }

        private async Task NavigateTo(MasterButton menu)
        {
            try
            {
                // Clearing SelectedItem below makes the ListView raise ItemSelected again with a
                // null item, and this guard ends that second call at once.
                if (menu == null)
                    return;

                if (menu.TargetType.Equals(typeof(Profil)))
                {
                    // Clearing the selection lets the same entry be picked again, and IsPresented
                    // false closes the menu before the push.
                    _homepage.Menu.SelectedItem = null;
                    IsPresented = false;
                    await Detail.Navigation.PushAsync(new Profil());
                }
                else if (menu.TargetType.Equals(typeof(SettingPage)))
                {
                    try
                    {
                        _homepage.Menu.SelectedItem = null;
                        IsPresented = false;
                        await Detail.Navigation.PushAsync(new SettingPage());
                    }
                    catch (Exception ex)
                    {
                        await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                        return;
                    }
                }
                else if (menu.TargetType.Equals(typeof(Synchronisation)))
                {
                    // DoSynchronize clears the selection and closes the menu itself.
                    await DoSynchronize();
                }
                else if (menu.TargetType.Equals(typeof(DevPage)))
                {
                    _homepage.Menu.SelectedItem = null;
                    IsPresented = false;
                    await Detail.Navigation.PushAsync(new DevPage(), true);
                }
                else if (menu.TargetType.Equals(typeof(Contact)))
                {
                    _homepage.Menu.SelectedItem = null;
                    IsPresented = false;
                    // Shown as a popup over the detail page instead of being pushed onto its
                    // stack.
                    await Detail.Navigation.PushPopupAsync(new Contact());
                }
                else if (menu.TargetType.Equals(typeof(Logout)))
                {
                    _homepage.Menu.SelectedItem = null;
                    IsPresented = false;
                    if (await UserDialogs.Instance.ConfirmAsync(AppResources.AlertWannaDisconnect, null, AppResources.BoutonYes, AppResources.BoutonNo))
                    {
                        try
                        {
                            var userManager = AppContainer.Container.Resolve<IUserManager>();
                            // Logout returns the user whose password DeletePwd then removes, so
                            // these two calls must stay in this order.
                            var user = await userManager.Logout();
                            await userManager.DeletePwd(user);
                            // Pushed modally on the root page's navigation, so the login page
                            // covers both the menu and the detail.
                            await Navigation.PushModalAsync(new NavigationSeed(new LoginPage(false)));
                        }
                        catch (Exception ex)
                        {
                            await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return;
            }
        }

        internal async Task<bool> DoSynchronize(bool full = true)
        {
            var resultat = true;

            // The flag's value is read once, before any change. The finally block resets the flag
            // only if this call found it false, so a refused call cannot clear the flag of a run
            // still in progress.
            var SynchroRunning = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;

            try
            {
                _homepage.Menu.SelectedItem = null;
                IsPresented = false;

                if (Connectivity.NetworkAccess == NetworkAccess.Internet && !SynchroRunning)
                {
                    // Set before the first await, so a call that arrives during these pushes sees
                    // IsLoading true and is refused.
                    AppContainer.Container.Resolve<LoadingInfo>().IsLoading = true;

                    // The calls run one after another. If any call throws, the later ones are
                    // skipped, the catch returns false, and finally still releases the flag.
                    await AppContainer.Container.Resolve<IMovementNotificationManager>().Push();
                    await AppContainer.Container.Resolve<IFoodChainNotificationManager>().Push();
                    await AppContainer.Container.Resolve<IAnimalNotificationManager>().Push();
                    // Both calls go to the same deal manager, with Doom always running before
                    // Push.
                    await AppContainer.Container.Resolve<IDealManager>().Doom();
                    await AppContainer.Container.Resolve<IDealManager>().Push();
                    await AppContainer.Container.Resolve<INotificationManager>().Download();
                    await AppContainer.Container.Resolve<IVehiculeManager>().Push();
                    await AppContainer.Container.Resolve<IFavoriManager>().Push();
                    await AppContainer.Container.Resolve<ILotManager>().Push();

                    var userManager = AppContainer.Container.Resolve<IUserManager>();

                    // Short-circuit evaluation: when full is false, ShouldRefreshData is not
                    // called. When it returns false, DoSync in the next line is skipped.
                    var bShouldAndPassed = full && await userManager.ShouldRefreshData();

                    var bRefreshed = bShouldAndPassed && await AppContainer.Container.Resolve<ISyncService>().DoSync();

                    // A completed refresh is recorded with SyncIsCompleted and shows no toast. Any
                    // other outcome shows a toast.
                    if (bRefreshed)
                        await userManager.SyncIsCompleted(true);
                    else if (resultat)
                        UserDialogs.Instance.Toast(AppResources.AlertSyncOver, TimeSpan.FromSeconds(6));
                    else
                        UserDialogs.Instance.Toast(AppResources.AlertSyncPartiallyFailed, TimeSpan.FromSeconds(6));

                    // Runs after the managers' calls whether or not a refresh happened.
                    await userManager.PushUserPreference();

                    return resultat;
                }
                else
                {
                    // This branch is reached when there is no Internet access or a sync is already
                    // running. CrossConnectivity decides which toast to show.
                    if (!CrossConnectivity.Current.IsConnected)
                        UserDialogs.Instance.Toast(AppResources.AlertNoInternet, TimeSpan.FromSeconds(6));
                    else UserDialogs.Instance.Toast(AppResources.SynchronisationAlreadyInProgress, TimeSpan.FromSeconds(6));
                }

                return false;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
            finally
            {
                if (!SynchroRunning)
                {
                    // Process is cleared together with IsLoading only by the call that set the
                    // flag.
                    AppContainer.Container.Resolve<LoadingInfo>().Process = null;
                    AppContainer.Container.Resolve<LoadingInfo>().IsLoading = false;
                }
            }
        }
    }
}
