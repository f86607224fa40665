/*
 * Starts the Xamarin.Forms application. The constructor builds the Autofac container into the
 * shared AppContainer, starts background checks for unsent notifications and camera permission,
 * waits for the database check, and then picks a login page based on whether stored credentials
 * allow automatic login. Automatic login continues in the background and chooses a full sync, a
 * soft sync or an offline login from connectivity and the user manager's answers. The update check
 * can warn about unsent notifications and open a login popup; when that popup closes after a
 * successful login and sync, the user is sent to the store. Unsent work is detected by asking four
 * managers in turn about the operator's number.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Service.Interface;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages;
using Melreza.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Service;
using SyneRex.CoreShared.Data;
using Plugin.Connectivity;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;

namespace Melreza.Core
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : Application
    {
	    /// <summary>
	    /// Static, so any code can reach it; each construction of App replaces it with a new
	    /// instance.
	    /// </summary>
	    public static NotificationInfo NotificationInfo;
	    public static int ScreenHeight;
	    public static int ScreenWidth;

        /// <summary>
        /// A null builder is replaced by an empty one. The container has to exist before every
        /// later step, because each of them resolves services from AppContainer.Container.
        /// </summary>
        public App(ContainerBuilder containerBuilder)
        {
            try
            {
	            NotificationInfo = new NotificationInfo();

                AppContainer.Container = new AppSetup().CreateContainer(containerBuilder ?? new ContainerBuilder());

                // This task is not awaited, so the unsent-notification alert can appear at any
                // point during startup.
                Task.Run(async () => await CheckNotificationUnsend());

                // Reading Result blocks the constructor until Check finishes, so AutoLogin runs
                // only after it.
                _ = Task.Run(async () => await AppContainer.Container.Resolve<IDataBaseInfoManager>().Check()).Result;

                Task.Run(async () => await CheckCameraPermissions());

                // Set before the login pages below are created.
                AppResources.Culture = System.Globalization.CultureInfo.CurrentCulture;

                InitializeComponent();

                 // The flag passed to LoginPage says whether automatic login was started.
                 // AutoLogin returns before that login finishes, so the page appears while login
                 // and sync may still be running.
                 if (Task.Run(AutoLogin).Result)
                 {
                     MainPage = new Views.Pages.Accueil.NavigationSeed(new Views.Pages.LoginPage(true));
                 }
                 else
                 {
                     MainPage = new Views.Pages.Accueil.NavigationSeed(new Views.Pages.LoginPage(false));
                 }
            }
            catch (Exception e)
            {
	            // Any failure during startup is reported here when a container exists, and the
	            // normal login page is shown if no page was set.
	            AppContainer.Container?.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);

	            if (MainPage == null)
	            {
		            MainPage = new Views.Pages.Accueil.NavigationSeed(new Views.Pages.LoginPage(false));
	            }
            }
        }

        /// <summary>
        /// Returns true only when a last connected user exists and a non-blank password is stored
        /// under that username. For example, a stored user whose password is "   " gives false, and
        /// no login is attempted. True means login was started on an unawaited task, not that it
        /// succeeded.
        /// </summary>
        private async Task<bool> AutoLogin()
        {
            var userManager = AppContainer.Container.Resolve<IUserManager>();

            var user = await userManager.GetLastConnectedUser();
            if (user != null)
            {
                var pwd = await AppContainer.Container.Resolve<IAccountStoreService>().GetPwd(user.Username);
                if (!string.IsNullOrWhiteSpace(pwd))
                {
                    userManager.SwitchLanguage(user);
                    Task.Run(async () => await Login(userManager, new LoginEntity
                    {
                        Identifiant = user.Username,
                        Password = pwd
                    }));

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When online, this performs a full login and then either a full sync or a soft sync,
        /// depending on ShouldRefreshData for the identifier. When offline, it falls back to an
        /// offline login with the same credentials.
        /// </summary>
        private async Task Login(IUserManager userManager, LoginEntity loginEntity)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                await userManager.Login(loginEntity, true);

                if (await userManager.ShouldRefreshData(loginEntity.Identifiant))
                {
                    if (await AppContainer.Container.Resolve<ISyncService>().DoSync())
                    {
                        // The sync is marked complete only when DoSync reports success.
                        await userManager.SyncIsCompleted(true);
                    }

                    // The loading flag is cleared after a full sync, whether or not DoSync
                    // succeeded.
                    AppContainer.Container.Resolve<LoadingInfo>().IsLoading = false;
                }
                else
                {
                    await AppContainer.Container.Resolve<ISyncService>().SoftSyncky();
                }
            }
            else
            {
                await userManager.OfflineLogin(loginEntity);
            }
        }
        private static void SubscribeWhenNotificationRecieved()
        {
            _ = Microsoft.AppCenter.AppCenter.Configured;
        }

        /// <summary>
        /// On Android, this checks the camera permission and requests it if it is not granted. It
        /// returns true only when the request result contains the camera entry with Granted. Other
        /// platforms return true without checking.
        /// </summary>
        internal static async Task<bool> CheckCameraPermissions()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var status = await Plugin.Permissions.CrossPermissions.Current
                    .CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);

                if (status != PermissionStatus.Granted)
                {
                    var results = await Plugin.Permissions.CrossPermissions.Current
                        .RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);

                    return results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Camera) &&
                           results[Plugin.Permissions.Abstractions.Permission.Camera] == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
                }

                return status == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            }
            return true;
        }

        private async Task CheckNotificationUnsend()
        {
	        // Runs only when offline. Any exception from looking up the last user is swallowed,
	        // which leaves user null, and then no alert is shown.
	        if (!CrossConnectivity.Current.IsConnected)
	        {
		        UserEntity user = null;

		        try
		        {
			        user = await AppContainer.Container.Resolve<IUserManager>().GetLastConnectedUser();
		        }
		        catch (Exception)
		        {
		        }

		        if (user != null)
		        {
			        if (await IsThereAnyUnsentNotification(user.Numero_Operateur))
			        {
				        await UserDialogs.Instance.AlertAsync(AppResources.AlertYouHaveSomeNotificationNoSend,
					        "⚠⚠⚠⚠");
			        }
		        }
	        }
        }

        /// <summary>
        /// When an update exists and the last user has unsent notifications, confirming opens a
        /// login popup on the main thread; the popup's closing handler syncs before opening the
        /// store. With no user, or nothing unsent, confirming goes straight to the store.
        /// </summary>
        private async Task CheckForUpdate()
        {
            var manager = AppContainer.Container.Resolve<IUpdateManager>();
            if (await manager.IsUpdateAvailable())
            {
	            UserEntity user = null;

	            try
	            {
		            user = await AppContainer.Container.Resolve<IUserManager>().GetLastConnectedUser();
	            }
	            catch (Exception)
	            {
	            }

	            if (user != null && await IsThereAnyUnsentNotification(user.Numero_Operateur))
	            {
		            if (await UserDialogs.Instance.ConfirmAsync(AppResources.AlertNewVersionAvailableButUnsentMovement,
			            okText: AppResources.BoutonOk, cancelText: AppResources.BoutonNo))
		            {
			            var popUpLogin = new PopUpLogin();
			            // The handler is attached before the popup is pushed, so closing the popup
			            // always reaches it.
			            popUpLogin.Disappearing += PopUpLogin_Disappearing;

			            Device.BeginInvokeOnMainThread(() =>
			            {
				            Application.Current.MainPage.Navigation.PushPopupAsync(popUpLogin);
			            });
		            }
	            }
	            else
	            {
		            if (await UserDialogs.Instance.ConfirmAsync(AppResources.AlertNewVersionAvailable,
			            okText: AppResources.BoutonOk, cancelText: AppResources.BoutonNo))
		            {
			            manager.GoToStore();
		            }
	            }
            }
        }

        /// <summary>
        /// This is an async void event handler, so its exceptions are caught here, reported and
        /// shown as an alert. The store opens only if the popup reports LoggedIn as true and
        /// DoSynchronize returns true. The loading dialog is disposed when the using block ends,
        /// including on failure.
        /// </summary>
        private async void PopUpLogin_Disappearing(object sender, EventArgs e)
        {
            try
            {
	            var isLoggedIn = (sender as PopUpLogin)?.LoggedIn;
	            if (isLoggedIn.HasValue && isLoggedIn.Value)
	            {
		            using (UserDialogs.Instance.Loading(AppResources.AlertPleaseWait))
		            {
			            var syncOk = await new RootPage().DoSynchronize(false);
			            if (syncOk)
			            {
				            AppContainer.Container.Resolve<IUpdateManager>().GoToStore();
			            }
		            }
	            }
            }
            catch (Exception exception)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);

                await UserDialogs.Instance.AlertAsync(AppResources.AlertSomethingWentWrong);
            }
        }

        /// <summary>
        /// Queries the animal, food chain, movement and retag managers in that order and stops at
        /// the first one that reports unsent items. For example, if animal notifications are
        /// unsent, the other three are never queried.
        /// </summary>
        private async Task<bool> IsThereAnyUnsentNotification(string operatorNumber)
        {
            var nonSentNotification = await AppContainer.Container.Resolve<IAnimalNotificationManager>().IsThereAnyUnsent(operatorNumber);
            if (!nonSentNotification)
            {
                nonSentNotification = await AppContainer.Container.Resolve<IFoodChainNotificationManager>().IsThereAnyUnsent(operatorNumber);
            }
            if (!nonSentNotification)
            {
                nonSentNotification = await AppContainer.Container.Resolve<IMovementNotificationManager>().IsThereAnyUnsent(operatorNumber);
            }

            if (!nonSentNotification)
            {
                nonSentNotification = await AppContainer.Container.Resolve<IRetagManager>().IsThereAnyUnsent(operatorNumber);
            }

            return nonSentNotification;
        }
    }
}
