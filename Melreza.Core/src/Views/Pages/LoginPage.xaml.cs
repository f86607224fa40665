/*
 * Runs the sign-in screen. The constructor either skips the form, showing the progress view and
 * opening RootPage for the last connected user, or logs out, pre-fills the last saved username and
 * password, and sets up localized text, theme and footer. LoginButton_Click picks one of three
 * paths from connectivity, ShouldRefreshData and the ReSync switch. These are an online login with
 * a background sync and sequential downloads behind a progress bar, an online login without
 * downloads, or an offline login. SwitchView toggles between the input form and the progress view,
 * and every failure path returns the page to the form.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models;
using Melreza.Core.Service.Interface;
using Melreza.Core.Themes;
using Melreza.Core.ViewModels;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.Pages.Tutorial;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.Service;
using Microsoft.AppCenter.Analytics;
using SyneRex.CoreShared.Models;

namespace Melreza.Core.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Resolved in the constructor, or in ByPassThisScreen on the bypass path, before any
        /// handler uses it.
        /// </summary>
        IUserManager _userManager;

        /// <summary>
        /// Username and stored password last filled in by FillLogins; Entry_TextChanged compares
        /// entry text against them.
        /// </summary>
        string _username;
        string _pwd;
        /// <summary>
        /// With bypass set, the form is never initialized: no logout, no pre-fill and no Init call.
        /// </summary>
        public LoginPage(bool bypass = false)
        {
            try
            {
                InitializeComponent();
                var cereseMessage = Localisation.AppResources.LabelLoginForgetPassword;
                IforgotMyPasswordLabel.Text = cereseMessage;
                if (bypass)
                {
                    ByPassThisScreen();
                    return;
                }

                _userManager = AppContainer.Container.Resolve<IUserManager>();

                // Logout and FillLogins run on the thread pool without being awaited, so they run
                // alongside each other and alongside Init, in no fixed order.
                Task.Run(() => _userManager.Logout());
                Task.Run(() => FillLogins());
                Init();
            }
            catch (Exception e)
            {
                // Catches failures from InitializeComponent, service resolution or Init, including
                // the database read in Init. The report is not awaited, and the page stays open.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
            }
        }

        /// <summary>
        /// async void, so the constructor returns before navigation happens. SwitchView(false)
        /// shows the progress view and blocks input while RootPage is pushed modally.
        /// </summary>
        async void ByPassThisScreen()
        {
            _userManager = AppContainer.Container.Resolve<IUserManager>();
            var user = await _userManager.GetLastConnectedUser();
            ThemeService.ApplyAffiliationTheme();
            SwitchView(false);
            _ = Navigation.PushModalAsync(new RootPage());
        }

        void InitVisual()
        {
            InfoLabel.Text = Localisation.AppResources.LabelPourVousConnecterVeuillezUtiliserVosIdentifiantsDuPORTAILCERISEExistant;
            LoginButton.Text = Localisation.AppResources.BoutonLogin;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button cannot leave
        /// the sign-in screen.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        void Init()
        {
            // Strings are looked up by key in the current culture, so a missing key yields null
            // text rather than an exception.
            LoginTxt.Placeholder = Localisation.AppResources.ResourceManager.GetString("PlaceHolderIdentifiant", System.Globalization.CultureInfo.CurrentCulture);
            PassewordTxt.Placeholder = Localisation.AppResources.ResourceManager.GetString("PlaceHolderPwd", System.Globalization.CultureInfo.CurrentCulture);
            LabelSaveLogins.Text = Localisation.AppResources.ResourceManager.GetString("LabelSaveLogins", System.Globalization.CultureInfo.CurrentCulture);
            LoginButton.Text = Localisation.AppResources.ResourceManager.GetString("BoutonLogin", System.Globalization.CultureInfo.CurrentCulture);
            LoginPageLogo.Source = "logo_cerise_red.png";
            LoginButton.BackgroundColor = Theme.Green;
            LoginButton.BorderColor = Theme.Green;
            ProgressStatus.ProgressColor = Theme.Green;
            SaveLogins.OnColor = Theme.Green;
            ThemeService.ApplyAffiliationTheme();
            // Task.Run(...).Result blocks until the database info record keyed "onlyone" is read;
            // if the read throws, the constructor's catch reports it and the rest of Init is
            // skipped.
            var db = Task.Run(()=> AppContainer.Container.Resolve<IDataBaseInfoManager>().Get("onlyone")).Result;
            // Example footer: "Velvalin 2024 © - Version 1.2.3 - DB 5", with the current year, the
            // build version and the database version.
            FooterTxt.Text = string.Format("Velvalin {0} © - {1} {2} - DB {3}", DateTime.Now.Year, Localisation.AppResources.LabelAppVersion, AppContainer.Container.Resolve<IBuildNumberProvider>().GetBuildVersion(), db.Version);
        }

        /// <summary>
        /// Called off the UI thread, so every control update is marshalled through
        /// BeginInvokeOnMainThread. Any exception, including one from the user lookup, ends the
        /// fill and leaves the entries unchanged.
        /// </summary>
        async Task FillLogins()
        {
            try
            {
                var user = await _userManager.GetLastConnectedUser();
                if (user != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        LoginTxt.Text = user.Username;
                        _username = user.Username;
                        var pwd = await AppContainer.Container.Resolve<IAccountStoreService>().GetPwd(user.Username);
                        // The password entry and _pwd are set only when the account store returns
                        // a non-blank value; a blank value leaves both empty.
                        if (!string.IsNullOrWhiteSpace(pwd))
                        {
                            PassewordTxt.Text = pwd;
                            _pwd = pwd;
                        }
                    });
                }
            }
            catch (Exception e)
            {
            }
        }
        #region PasswordHandler
        /// <summary>
        /// Pressing return in the username entry moves focus to the password entry only while the
        /// password is still blank.
        /// </summary>
        void Login_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(PassewordTxt.Text))
                PassewordTxt.Focus();

            return;
        }

        void Pwd_Completed(object sender, EventArgs e)
        {

            return;
        }

        void Entry_TextChanged(object sender, EventArgs e)
        {
            // SwitchStack is hidden only when the text equals both _pwd and _username at once. Any
            // other text shows it.
            if (((Entry) sender).Text != _pwd || ((Entry) sender).Text != _username)
            {
                SwitchStack.IsVisible = true;
            }
            else if (((Entry) sender).Text == _pwd && ((Entry) sender).Text == _username)
            {
                SwitchStack.IsVisible = false;
            }
            else
            {
                SwitchStack.IsVisible = false;
            }
        }
        #endregion PasswordHandler
        #region ButtonHandler

        async void DemoButton_Click(object sender, EventArgs e)
        {
        }

        async void LoginButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Input is blocked and the loading indicator fades in before validation. The
                // empty-field branches call SwitchView(true) to undo this before alerting.
                _ = IsLoading.FadeTo(1, 500);
                this.InputTransparent = true;
                IforgotMyPasswordLabel.IsVisible = false;
                var identifiant = LoginTxt.Text;
                var password = PassewordTxt.Text;
                if (string.IsNullOrWhiteSpace(identifiant))
                {
                    UserDialogs.Instance.HideLoading();
                    SwitchView(true);
                    await UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertIdentifiant, Localisation.AppResources.GenericError, Localisation.AppResources.BoutonOk);
                    return;
                }
                // Only the username is trimmed, and only after the blank check; the password is
                // sent exactly as typed.
                identifiant = identifiant.Trim();

                if (string.IsNullOrWhiteSpace(password))
                {
                    UserDialogs.Instance.HideLoading();
                    SwitchView(true);
                    await UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertPassword, Localisation.AppResources.GenericError, Localisation.AppResources.BoutonOk);
                    return;
                }

                var loginEntity = new LoginEntity
                {
                    Identifiant = identifiant,
                    Password = password,
                };

                // Branch one applies when online and the server says data is stale or the user
                // toggled ReSync. Otherwise, when online, branch two logs in without downloading.
                // When offline, branch three checks credentials locally.
                if (CrossConnectivity.Current.IsConnected && (await _userManager.ShouldRefreshData(loginEntity.Identifiant) || ReSync.IsToggled))
                {
                    var response = await _userManager.Login(loginEntity, SaveLogins.IsToggled);
                    if (response.Success)
                    {
                        ThemeService.ApplyAffiliationTheme();
                        SwitchView(false);
                        // A small non-zero start makes the bar visible before the first download
                        // step animates it.
                        ProgressStatus.Progress = 0.01;
                        ProgressText.Text = Localisation.AppResources.AlertDataLoading;
                        ProgressText.Text = Localisation.AppResources.AlertChargementTroupeau;

                        // LoadingInfo.IsLoading stays true for the whole background sync and is
                        // cleared in its finally block, whatever DoSync returns.
                        // SyncIsCompleted(true) is recorded only when DoSync reports success, and
                        // sync errors are reported without reaching the UI.
                        AppContainer.Container.Resolve<LoadingInfo>().IsLoading = true;
                        // Fire-and-forget: the full sync runs alongside the downloads below, and
                        // navigation does not wait for it.
                        Task.Run(async () =>
                        {
                            try
                            {
                                var success = await AppContainer.Container.Resolve<ISyncService>().DoSync();
                                if (success)
                                {
                                    await _userManager.SyncIsCompleted(true);
                                }
                            }
                            catch (Exception syncException)
                            {
                                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(syncException);
                            }
                            finally
                            {
                                AppContainer.Container.Resolve<LoadingInfo>().IsLoading = false;
                            }
                        });

                        // The downloads are awaited one after another, and each helper first
                        // animates the bar to its own step. The steps are 0.2 for billing, 0.4 for
                        // disinfectants, 0.6, then 0.7 and 0.8 for the per-herd lists, and 0.9 for
                        // favourites, before the final move to 1.
                        await DownLoadFacturationList();
                        await DownLoadDesinfectants();
                        await DownloadVehicule();
                        await DownLoadAllMelrezaList();
                        await DownloadFavori();
                        // The current user is read after the downloads. It decides whether the
                        // tutorial popup is shown and supplies the analytics fields.
                        var user = await _userManager.GetUser("CurrentUser");
                        await DownloadCleaningHistory();
                        // Awaited so the bar visibly reaches 100% before RootPage is pushed.
                        await ProgressStatus.ProgressTo(1, 500, Easing.Linear);
                        var theRoot = new RootPage();
                        await Navigation.PushModalAsync(theRoot);
                        if (user.FirstRun)
                        {
                            // On a first run, the tutorial popup opens over the newly pushed root
                            // page, which it receives as an argument.
                            await Navigation.PushPopupAsync(new Views.Pages.Tutorial.Home(theRoot), true);
                        }

                        // For example, WiFi plus cellular gives "Online via WiFi, Cellular" as the
                        // STATUS value.
                        var connectionTypesConcat = string.Join(", ", CrossConnectivity.Current.ConnectionTypes.Select(connectionType => connectionType.ToString()));
                        Analytics.TrackEvent("Logged in", new System.Collections.Generic.Dictionary<string, string> { { "STATUS", "Online via " + connectionTypesConcat }, { "USER", user.Username }, { "LANGUE", user.ComprehensiveLangue() } });
                    }
                    else
                    {
                        await LoginErrorHappened(response);
                    }
                }
                else if (CrossConnectivity.Current.IsConnected && !await _userManager.ShouldRefreshData(loginEntity.Identifiant))
                {
                    var response = await _userManager.Login(loginEntity, SaveLogins.IsToggled);
                    ThemeService.ApplyAffiliationTheme();
                    if (response.Success)
                    {
                        SwitchView(false);
                        ProgressStatus.Progress = 0.1;
                        await Navigation.PushModalAsync(new RootPage());
                        var user = await _userManager.GetUser("CurrentUser");
                        Analytics.TrackEvent("Logged in", new System.Collections.Generic.Dictionary<string, string> { { "STATUS", "Offline" }, { "USER", user.Username }, { "LANGUE", user.ComprehensiveLangue() } });
                    }
                    else
                    {
                        await LoginErrorHappened(response);
                    }
                }
                else if (!CrossConnectivity.Current.IsConnected)
                {
                    // Offline login returns null when the credentials cannot be matched locally,
                    // and that leads to the no-internet alert.
                    var user = await _userManager.OfflineLogin(loginEntity);
                    if (user != null)
                    {
                        ThemeService.ApplyAffiliationTheme();

                        SwitchView(false);
                        ProgressStatus.Progress = 0.1;
                        await Navigation.PushModalAsync(new RootPage());
                        Analytics.TrackEvent("Logged in", new System.Collections.Generic.Dictionary<string, string> { { "STATUS", "Offline" }, { "USER", user.Username }, { "LANGUE", user.ComprehensiveLangue() } });
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertNoInternet, "", Localisation.AppResources.BoutonOk);
                        SwitchView(true);
                    }
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                UserDialogs.Instance.HideLoading();
                SwitchView(true);
            }
            finally 
            {
                UserDialogs.Instance.HideLoading();
                ProgressStatus.IsVisible = false;
                ProgressText.Text = "";
            }
        }
        #endregion ButtonHandler

        /// <summary>
        /// Shows a friendly text when response.Message is a key in Constant.LoginError(). Otherwise
        /// TryGetValue leaves output null and the raw server message is shown.
        /// </summary>
        async Task LoginErrorHappened(ResponseEntity<UserEntity> response)
        {
            UserDialogs.Instance.HideLoading();
            try
            {
                string output = null;
                Constant.LoginError().TryGetValue(response.Message, out output);
                await UserDialogs.Instance.AlertAsync(((output) ?? (response.Message)), "", Localisation.AppResources.BoutonOk);
            }
            catch (Exception e)
            {
                await UserDialogs.Instance.AlertAsync(SyneRex.CoreShared.Localisation.AppResources.LabelConnectionError, "", Localisation.AppResources.BoutonOk);
                Analytics.TrackEvent("LoginError", new System.Collections.Generic.Dictionary<string, string> { { "MESSAGE", response.Message + " effectively not found in the dict Constant.LoginError()[response.Message]" }, { "USER", LoginTxt.Text } });
            }
            // Reached after either alert, returning the page to the input form.
            SwitchView(true);
        }

        async Task DownLoadDesinfectants()
        {
            // The bar animation is not awaited, so it runs while the download is in progress; the
            // same pattern holds in the other download helpers.
            ProgressStatus.ProgressTo(0.4, 500, Easing.Linear);
            ProgressText.Text = Localisation.AppResources.AlertChargementDesinfectant;
            await AppContainer.Container.Resolve<IDisinfectantManager>().Download();
        }
        async Task DownLoadFacturationList()
        {
            ProgressStatus.ProgressTo(0.2, 500, Easing.Linear);
            ProgressText.Text = Localisation.AppResources.LabelFacturationLoading;
            await AppContainer.Container.Resolve<IUserFacturationListManager>().Download();
        }
        async Task DownLoadAllMelrezaList()
        {
            ProgressStatus.ProgressTo(0.7, 500, Easing.Linear);
            ProgressText.Text = Localisation.AppResources.AlertChargementTroupeau;
            // The herd list is downloaded first. Its ObjectList ids then drive one download per
            // herd, awaited in turn, so the total time grows with the number of herds.
            var response = await AppContainer.Container.Resolve<ITroupeauManager>().Download();
            ProgressStatus.ProgressTo(0.8, 500, Easing.Linear);
            ProgressText.Text = Localisation.AppResources.AlertChargementDesBovins + "\n(" + Localisation.AppResources.LabelChargementMelrezaCanTakeTime + ")";
            foreach (var troupeau in response.ObjectList)
            {
                await AppContainer.Container.Resolve<IMelrezaManager>().Download(troupeau.Id);
            }
        }

        async Task DownloadVehicule()
        {
            ProgressStatus.ProgressTo(0.6, 500, Easing.Linear);
            ProgressText.Text = Localisation.AppResources.AlertChargementFavori;
        }
        async Task DownloadFavori()
        {
            ProgressStatus.ProgressTo(0.9, 500, Easing.Linear);
            ProgressText.Text = Localisation.AppResources.AlertChargementFavori;
            await AppContainer.Container.Resolve<IFavoriManager>().Download();
        }

        async Task DownloadCleaningHistory()
        {

        }

        /// <summary>
        /// notLoggedIn true shows the form and hides the progress view. false does the opposite and
        /// makes the page input-transparent, so taps are ignored while loading.
        /// </summary>
        void SwitchView(bool notLoggedIn)
        {
            IsLoading.FadeTo((notLoggedIn) ? 0 : 1, 500);
            this.InputTransparent = !notLoggedIn;
            SwitchStack.IsVisible = notLoggedIn;
            LoginButton.IsVisible = notLoggedIn;
            LoginTxt.IsVisible = notLoggedIn;
            PassewordTxt.IsVisible = notLoggedIn;
            ProgressStatus.IsVisible = !notLoggedIn;
            ProgressText.IsVisible = !notLoggedIn;
            InfoLabel.IsVisible = notLoggedIn;
            FooterTxt.IsVisible = notLoggedIn;
        }

        /// <summary>
        /// Fires for both entries and lowercases only the username; setting Text raises TextChanged
        /// again, but the second pass leaves the text unchanged, so it stops there. A null
        /// LoginTxt.Text is left as null.
        /// </summary>
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            LoginTxt.Text = LoginTxt.Text?.ToLower();
        }

        async void IForgotMyPassword_Tapped(object sender, EventArgs e)
        {
            // Passes the current username text, which may be null or empty, to pre-fill the
            // password-reset popup.
            await Navigation.PushPopupAsync(new IForgotMyPasswordV2(LoginTxt.Text), true);
        }
    }
}
