/*
 * Loads the current user record once, shows its preferences in switches, labels and an email
 * field, and lets each handler write changes straight into that in-memory record. The record is
 * saved and pushed by SaveNUpload, which runs when an email is entered and again when the page
 * disappears, unless the user was reset. Choosing a language sets _appNeedsToBeReloaded, and
 * OnDisappearing then replaces the top modal page with a new RootPage. Init detaches several
 * Toggled handlers while it copies values into switches, so filling the form does not run their
 * side effects.
 */
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Acr.UserDialogs;
using Melreza.Core.BU.Interface;
using SyneRex.CoreShared.Common.Constant;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Service.Interface;
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Plugin.SimpleAudioPlayer;

namespace Melreza.Core.Views.Pages.MenuPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        /// <summary>
        /// User record loaded under the key "CurrentUser"; every handler mutates this one object,
        /// and SaveNUpload writes it back.
        /// </summary>
        UserEntity _me;
        IUserManager _userManager;
        /// <summary>
        /// Written by DoesAppNeedsToBeReloaded and read only by OnDisappearing to decide whether to
        /// rebuild the root page.
        /// </summary>
        bool _appNeedsToBeReloaded;
        /// <summary>
        /// Two-letter code of the culture in force when the page opened, compared against each
        /// newly chosen language code.
        /// </summary>
        string _oldCultureCode;
        /// <summary>
        /// Kept after one correct password in ResetDealDB_Clicked, so later presses on the same
        /// page instance skip the prompt.
        /// </summary>
        bool _authenticated;
        /// <summary>
        /// Set by Reset_Clicked so OnDisappearing does not save the user record that was just
        /// deleted.
        /// </summary>
        bool _isReset;

        public SettingPage()
        {
            // Any exception during construction is swallowed, leaving the page partly filled with
            // no message.
            try
            {
                InitializeComponent();

                InitVisual();

                // The invariant culture reports "iv" as its two-letter name, so it is treated as
                // "en" to give DoesAppNeedsToBeReloaded a real language code to compare.
                if (Localisation.AppResources.Culture.TwoLetterISOLanguageName == "iv")
                {
                    _oldCultureCode = "en";
                }
                else
                {
                    _oldCultureCode = Localisation.AppResources.Culture.TwoLetterISOLanguageName;
                }
                _userManager = AppContainer.Container.Resolve<IUserManager>();
                // Runs the async lookup on the thread pool and blocks until it finishes, so _me is
                // set before Init dereferences it.
                _me = Task.Run(() => _userManager.GetUser("CurrentUser")).Result;
                // Tapping the flag image opens the same language picker as the language button.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += SwitchLanguage_Clicked;
                LangueImage.GestureRecognizers.Add(tapGestureRecognizer);
                Init();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Static captions only; Init overwrites several of them (the mail label, the demo label,
        /// the complementary screen label and the language text) from the user record.
        /// </summary>
        void InitVisual()
        {

            AutoSendDeclarationLabel.Text = Localisation.AppResources.LabelActivatedSync;
            DemoActivator.Text = "Demo Activated";
            ComplementaryScreenActivator.Text = "";
            ReSyncLabel.Text = Localisation.AppResources.LabelActiverSynchroChaqueLogin;
            LastSyncDateLabel.Text = Localisation.AppResources.LabelDerniereDateDeSynchronisation;
            SwitchAlertMailLabel.Text = Localisation.AppResources.LabelGetMailAlert;
            SwitchLanguage.Text = "SwitchLanguage";
            BackToDefault.Text = Localisation.AppResources.LabelDefaultSetting;
            Reset.Text = Localisation.AppResources.BoutonReset;
        }

        protected override void OnAppearing()
        {
            // Rotates the header image 1800 degrees over 50 × 12000 = 600000 ms, i.e. five full
            // turns in ten minutes, then snaps back to 0; OnDisappearing stops it with
            // CancelAnimations.
            var t = Task.Factory.StartNew(async () =>
            {
                await this.ImageHeader.RotateTo(1800, (uint)(50 * 12000));
                this.ImageHeader.Rotation = 0;
            });
            base.OnAppearing();
        }

        /// <summary>
        /// Copies _me into every control; it is rerun by BackToDefault_Clicked after preferences
        /// are cleared.
        /// </summary>
        void Init()
        {
            UpdateUILangue(_me.ComprehensiveLangue());

            // A default DateTime is read as "never synced" and shown as "Jamais" instead of a
            // formatted date.
            LastSyncDateData.Text = _me.LastFullSync == default(DateTime) ? "Jamais" : LastFullSyncToString();

            // Reads the single database info row stored under "onlyone", blocking like the
            // constructor, to show its version next to the build version.
            DataBaseInfoEntity dataBaseInfoEntity = Task.Run(() => AppContainer.Container.Resolve<IDataBaseInfoManager>().Get("onlyone")).Result;

            Version.Text = $"{Localisation.AppResources.LabelAppVersion} {AppContainer.Container.Resolve<IBuildNumberProvider>().GetBuildVersion()} - DB {dataBaseInfoEntity.Version}";

            // Display priority: PreferedEmail, then Email, otherwise an empty field with a
            // placeholder.
            if (!string.IsNullOrWhiteSpace(_me.PreferedEmail))
            {
                Email.Text = _me.PreferedEmail;
            }
            else if (!string.IsNullOrWhiteSpace(_me.Email))
            {
                Email.Text = _me.Email;
            }
            else
            {
                Email.Text = "";
                Email.Placeholder = Localisation.AppResources.PlaceholderEmail;
            }

            SwitchComplementaryScreenActivator.IsToggled = _me.WantsComplementaryScreen;
            ComplementaryScreenActivator.Text = Localisation.AppResources.ComplementaryScreens + ": " + (_me.WantsComplementaryScreen ? Localisation.AppResources.GenericActivated : Localisation.AppResources.GenericDeactivated);

            // Detaching before setting IsToggled keeps the handler from running, and possibly
            // showing the provide-email alert, while the form is filled; it is reattached once the
            // value is set.
            SwitchAlertMail.Toggled -= SwitchAlertMail_Toggled; //hack

            if (_me.HasSubscribeToMailAlertNettoyage)
            {
                SwitchAlertMailLabel.Text = Localisation.AppResources.LabelGetEmail;
            }
            else
            {
                SwitchAlertMailLabel.Text = Localisation.AppResources.LabelDoNotGetMail;
            }

            SwitchAlertMail.IsToggled = _me.HasSubscribeToMailAlertNettoyage;
            SwitchAlertMail.Toggled += SwitchAlertMail_Toggled;

            ReSync.Toggled -= ReSync_Toggled;
            ReSync.IsToggled = _me.ReSync;
            ReSync.Toggled += ReSync_Toggled;

            SwitchDemoActivator.Toggled -= SwitchDemoActivator_Toggled;
            // IsToggled is only ever set to true here; when the user is not in demo the switch
            // keeps whatever state it already had.
            if (_me.IsDemo)
            {
                DemoActivator.Text = "Demo on!";
                SwitchDemoActivator.IsToggled = true;
            }
            else
            {
                DemoActivator.Text = "PROD MOD!";
            }
            SwitchDemoActivator.Toggled += SwitchDemoActivator_Toggled;

            AutoSendDeclaration.Toggled -= AutoSendDeclaration_Toggled;
            AutoSendDeclaration.IsToggled = _me.IsSyncActivated;
            AutoSendDeclaration.Toggled += AutoSendDeclaration_Toggled;

            SwitchProgressShowActivator.Toggled -= SwitchProgressShowActivator_Toggled;
            SwitchProgressShowActivator.IsToggled = _me.ShowProgressBar;
            SwitchProgressShowActivator.Toggled += SwitchProgressShowActivator_Toggled;
        }

        /// <summary>
        /// Formats as weekday, day number, month name and 24-hour time using the current culture's
        /// names.
        /// </summary>
        string LastFullSyncToString()
        {
            var diff = DateTime.Now - _me.LastFullSync;
            diff = diff.Duration();
            return _me.LastFullSync.ToString("dddd dd MMMM HH:mm");
        }

        /// <summary>
        /// Minutes are ignored: 0 days 45 minutes gives the "today" label, 0 days 3 hours gives "Il
        /// y a 3 Heure(s)", and 2 days 5 hours gives "Il y a 2 jours et 5".
        /// </summary>
        string CalculateTimeSpan(TimeSpan diff)
        {
            if (diff.Days == 0 && diff.Hours == 0)
            {
                return Localisation.AppResources.LabelAujourdHui;
            }
            if (diff.Days == 0 && diff.Hours > 0)
            {
                return $"Il y a {diff.Hours} Heure(s)";
            }

            return $"Il y a {diff.Days} jours et {diff.Hours}";
        }

        /// <summary>
        /// This and the other toggle handlers change only the in-memory record; persistence happens
        /// in OnDisappearing.
        /// </summary>
        void ReSync_Toggled(object sender, ToggledEventArgs e)
        {
            _me.ReSync = ReSync.IsToggled;
        }

        void SwitchComplementaryScreenActivator_Toggled(object sender, ToggledEventArgs e)
        {
            _me.WantsComplementaryScreen = SwitchComplementaryScreenActivator.IsToggled;
            ComplementaryScreenActivator.Text = Localisation.AppResources.ComplementaryScreens + ": " + (_me.WantsComplementaryScreen ? Localisation.AppResources.GenericActivated : Localisation.AppResources.GenericDeactivated);
        }

        async void SwitchDemoActivator_Toggled(object sender, ToggledEventArgs e)
        {
            // IsTestUser follows the switch before the password check, so a switch-off that later
            // fails is undone only when the handler reruns.
            _me.IsTestUser = SwitchDemoActivator.IsToggled;

            if (SwitchDemoActivator.IsToggled)
            {
                DemoActivator.Text = "Demo on!";
                _me.IsDemo = true;
            }
            else
            {
                // Leaving demo mode requires a password, while turning it on does not.
                PromptResult result = await UserDialogs.Instance.PromptAsync(title: "", message: "Mot de passe?",
                                                                                    okText: Localisation.AppResources.BoutonOk,
                                                                                    cancelText: Localisation.AppResources.GenericCancel,
                                                                                    placeholder: "",
                                                                                    inputType: InputType.Password);
                if (result.Ok && result.Text == "<demo-password>")
                {
                    DemoActivator.Text = "PROD MOD!";
                    await UserDialogs.Instance.AlertAsync("Attention tout les mouvements seront envoyés vers le web service sanitrace de prod");
                    _me.IsDemo = false;
                }
                else
                {
                    // Setting IsToggled fires this handler again with the switch on, which
                    // restores IsTestUser and IsDemo to true; a cancelled prompt or wrong text
                    // both take this path.
                    SwitchDemoActivator.IsToggled = true;
                }
            }
        }

        public async void GetCleaningHistory_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Requires at least one of the account email or the preferred email before
                // continuing.
                if (string.IsNullOrWhiteSpace(_me.Email) && string.IsNullOrWhiteSpace(_me.PreferedEmail))
                {
                    await UserDialogs.Instance.AlertAsync(Localisation.AppResources.LabelProvideEmail);
                    return;
                }

            }
            catch (Exception) { }
        }

        public async void SwitchLanguage_Clicked(object sender, EventArgs e)
        {
            // The sheet lists the display names from Constant.Language and returns the chosen
            // name, or the cancel text.
            string newLanguage = await UserDialogs.Instance.ActionSheetAsync(Localisation.AppResources.LabelLangue, Localisation.AppResources.GenericCancel, null, null, Constant.Language.Values.ToArray());
            if (newLanguage != Localisation.AppResources.GenericCancel)
            {
                // Reverse lookup from display name to key; display names must be unique, since the
                // first match wins.
                var newLanguagCode = Constant.Language.Where(v => v.Value == newLanguage).FirstOrDefault().Key;

                // Picking the account's own language clears PreferedLangue instead of storing a
                // copy of it.
                if (_me.Langue != newLanguagCode)
                {
                    _me.PreferedLangue = newLanguagCode;
                }
                else //if I, for some random reasons, need to reset the prefered language login
                {
                    _me.PreferedLangue = null;
                }

                DoesAppNeedsToBeReloaded(newLanguagCode);

                UpdateUILangue(newLanguage);
            }
        }

        /// <summary>
        /// Also tells the user manager to switch language. A reload is needed when the lowercased
        /// code differs from the culture at page open: opened in "fr", choosing "EN" gives "en" ≠
        /// "fr" and sets the flag, and choosing "fr" again clears it, so going away and back in one
        /// visit causes no reload.
        /// </summary>
        void DoesAppNeedsToBeReloaded(string chosenLanguageCode)
        {
            _userManager.SwitchLanguage(chosenLanguageCode);
            if (_oldCultureCode != chosenLanguageCode.ToLower())
            {

                _appNeedsToBeReloaded = true;
            }
            else
            {

                _appNeedsToBeReloaded = false;
            }
        }

        /// <summary>
        /// The display name doubles as the image file name, so a name N loads N.png.
        /// </summary>
        void UpdateUILangue(string newLanguage)
        {
            SwitchLanguage.Text = newLanguage;
            LangueImage.Source = newLanguage + ".png";
        }

        public void SwitchAlertMail_Toggled(object sender, EventArgs e)
        {
            _me.HasSubscribeToMailAlertNettoyage = SwitchAlertMail.IsToggled;
            if (SwitchAlertMail.IsToggled)
            {
                SwitchAlertMailLabel.Text = Localisation.AppResources.LabelGetEmail;
                if (string.IsNullOrWhiteSpace(_me.Email) && string.IsNullOrWhiteSpace(_me.PreferedEmail))
                {
                    // The alert is not awaited, and the subscription stays on even though no
                    // address exists.
                    UserDialogs.Instance.AlertAsync(Localisation.AppResources.LabelProvideEmail);
                    return;
                }
            }
            else
            {
                SwitchAlertMailLabel.Text = Localisation.AppResources.LabelDoNotGetMail;
            }

        }

        public async void Email_Entered(object sender, EventArgs e)
        {
            // An address equal to the account Email gets the same not-valid alert as a malformed
            // one; a valid new one is saved and pushed immediately.
            if (ValidateNewEmail(Email.Text) && _me.Email != Email.Text)
            {
                _me.PreferedEmail = Email.Text;
                await SaveNUpload();
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertEmailNotValid);
            }
        }

        bool ValidateNewEmail(string sender)
        {
            try
            {
                var splited = sender.Split('@');
                var domainSplited = splited[1].Split('.');
                if (splited.Count() == 2 && domainSplited.Count() >= 2 && !string.IsNullOrWhiteSpace(domainSplited.Last()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears preferences with empty strings rather than the null SwitchLanguage_Clicked uses,
        /// recomputes the reload flag against the account language, then redraws the form.
        /// </summary>
        void BackToDefault_Clicked(object sender, EventArgs e)
        {
            _me.PreferedEmail = "";
            _me.PreferedLangue = "";
            _me.HasSubscribeToMailAlertNettoyage = false;
            DoesAppNeedsToBeReloaded(_me.Langue);
            Init();
        }

        /// <summary>
        /// The finally block always hides the loader and shows the "preferences saved" toast,
        /// including after an exception or a reset.
        /// </summary>
        protected override async void OnDisappearing()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(Localisation.AppResources.AlertPleaseWait, MaskType.None);
                this.ImageHeader.CancelAnimations();
                if (!_isReset)
                {
                    await SaveNUpload();
                }
                base.OnDisappearing();
                if (_appNeedsToBeReloaded)
                {
                    // Replaces the top modal page with a new RootPage when the language changed.
                    await Application.Current.MainPage.Navigation.PopModalAsync(true);
                    await Application.Current.MainPage.Navigation.PushModalAsync(new RootPage(), true);
                }
            }
            catch (Exception e)
            {
                // Failures are posted to the exception reporting service rather than shown to the
                // user.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Toast(Localisation.AppResources.AlertPreferenceSaved, TimeSpan.FromSeconds(6));
            }
        }

        /// <summary>
        /// Stores the user locally first, then pushes preferences with the IsLoading flag that
        /// LoadingInfo holds at that moment.
        /// </summary>
        private async Task SaveNUpload()
        {
            await _userManager.InsertOrUpdateUser(_me);
            await _userManager.PushUserPreference(_me, AppContainer.Container.Resolve<ViewModels.LoadingInfo>().IsLoading);
        }

        async void Reset_Clicked(object sender, EventArgs e)
        {
            // Must be set before PopAsync, because popping triggers OnDisappearing, which checks
            // this flag to skip saving the deleted user.
            _isReset = true;
            await _userManager.DeleteUser(_me);
            await Navigation.PushModalAsync(new LoginPage(false), true);
            await Navigation.PopAsync();
        }

        void AutoSendDeclaration_Toggled(object sender, ToggledEventArgs e)
        {
            _me.IsSyncActivated = AutoSendDeclaration.IsToggled;
            if (!AutoSendDeclaration.IsToggled)
            {
                UserDialogs.Instance.AlertAsync(Localisation.AppResources.AlertUNeedToSyncItManualy, okText: Localisation.AppResources.BoutonOk);
            }
        }

        async void ResetDealDB_Clicked(object sender, EventArgs e)
        {
            // Without a connection nothing is reset and only an alert is shown.
            if (CrossConnectivity.Current.IsConnected)
            {
                bool authenticatedAsDev = _authenticated;
                bool promptIsCanceled = false;
                if (!_authenticated)
                {
                    var bananaBoat = @"<reset-password>";
                    var result = await UserDialogs.Instance.PromptAsync(title: "", message: "Mot de passe?",
                                                                                        okText: Localisation.AppResources.BoutonOk,
                                                                                        cancelText: Localisation.AppResources.GenericCancel,
                                                                                        placeholder: "",
                                                                                        inputType: InputType.Password);

                    // The comparison ignores case; a cancelled prompt is recorded separately so it
                    // shows nothing.
                    authenticatedAsDev = result.Ok && (result.Text.ToLower() == bananaBoat.ToLower());
                    promptIsCanceled = !result.Ok;
                }
                if (authenticatedAsDev)
                {
                    // The flag is kept even if the reset below fails, so a retry skips the prompt.
                    _authenticated = true;
                    // The sync runs only after Doom reports success, and a false from either step
                    // shows the failure alert.
                    bool allIsOk = await AppContainer.Container.Resolve<IDealManager>().Doom();
                    if (allIsOk)
                    {
                        allIsOk = await AppContainer.Container.Resolve<ISyncService>().SoftSyncky();
                    }

                    if (allIsOk)
                    {
                        await UserDialogs.Instance.AlertAsync("💭 It seems to work...🤔");
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("💭 It DOES NOT seem to work...😭 PLEASE TRY AGAIN! Dev has no idea why it needs to be triggered twice to fully work 🤔 neither had the time to figure it out. \n\r 🍔 Bonne foire 🍔");
                    }
                }
                else if (!promptIsCanceled)
                {
                    //easter egg
                    UserDialogs.Instance.Toast("⚖️🏔2️⃣K🕐🥚", TimeSpan.FromSeconds(3.5));
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Une connexion internet est requise pour reset");
            }
        }

        void SwitchProgressShowActivator_Toggled(object sender, ToggledEventArgs e)
        {
            // _me is updated before the cast chain, so the preference is kept even if the chain
            // throws.
            try
            {
                _me.ShowProgressBar = SwitchProgressShowActivator.IsToggled;
                ((Accueil.HomePageBase)((((MasterDetailPage)Application.Current.MainPage.Navigation.ModalStack.FirstOrDefault())?.Detail as NavigationPage)?.RootPage))?.ShowOrHideProgressBar(SwitchProgressShowActivator.IsToggled);
            }
            catch (Exception) { }
        }
    }
}
