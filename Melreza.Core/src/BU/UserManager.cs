/*
 * Manages the app's user record: online login over XML or JSON, offline login against a stored
 * password, logout, and the current-user flag. The flag is the string "CurrentUser" on one stored
 * UserEntity, and most methods start by loading that user with GetUser and then save changes
 * through InsertOrUpdateUser. A successful login fills in API addresses and sets the UI culture
 * and the sync timer. It then stores the token (and optionally the password) in the account store,
 * saves the user locally and pushes the user back to the server as a preference sync. The class
 * also records full-sync results, decides when data must be refreshed, and wraps the
 * helpdesk-mail, affiliation and password-reset web calls.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Localisation;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Service;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using Melreza.Core.ViewModels;
using Melreza.Core.Views.CustomControls;
using Microsoft.AppCenter;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using AppResources = Melreza.Core.Localisation.AppResources;

namespace Melreza.Core.BU
{
    /// <summary>
    /// The base class receives the same user repository, so the inherited Repository and
    /// _userRepository refer to one store.
    /// </summary>
    public class UserManager : BaseSyncManager<UserEntity, Guid>, IUserManager
    {
        /// <summary>
        /// Local store of UserEntity rows, queried by username or by the current-user marker.
        /// </summary>
        private IUserRepository _userRepository;

        /// <summary>
        /// Secure storage for tokens and passwords; passwords are keyed by the lowercased username.
        /// </summary>
        private IAccountStoreService _accountStoreService;

        /// <summary>
        /// Supplies the database copy that SendMailToHelpDesk can upload.
        /// </summary>
        private IDataBaseInfoManager _dataBaseInfoManager;


        private IAuditManager _auditManager;


        public UserManager(IUserRepository userRepo,
            IAccountStoreService accountStore, IDataBaseInfoManager dataBaseInfoManager) : base(userRepo)
        {
            _userRepository = userRepo;

            _accountStoreService = accountStore;

            _dataBaseInfoManager = dataBaseInfoManager;
        }

        #region Get

        /// <summary>
        /// Returns the single user whose IsCurrentUser equals the given marker; Logout clears the
        /// marker to null, so after logout this returns null until the next login.
        /// </summary>
        public async Task<UserEntity> GetUser(string current = "CurrentUser")
        {

            var user = await _userRepository.GetAsync(c => c.IsCurrentUser == current);

            if (user == null)
            {
                return null;
            }

            return user;
        }

        /// <summary>
        /// Log user in offline mode
        /// </summary>
        /// <param name="loginEntity"></param>
        /// <returns></returns>
        public async Task<UserEntity> OfflineLogin(LoginEntity loginEntity)
        {
            // The user is matched on the exact identifier typed, while the stored password is
            // looked up under the lowercased username, so the stored username's case must match
            // the input for the lookup to succeed.
            var user = await _userRepository.GetAsync(us => us.Username == loginEntity.Identifiant);

            if (user != null)
            {
                var password = await _accountStoreService.GetPwd(user.Username.ToLower());

                // A missing or blank stored password never matches, so offline login works only
                // after an online login saved the password.
                if (!string.IsNullOrWhiteSpace(password) && password == loginEntity.Password)
                {
                    user.IsCurrentUser = "CurrentUser";

                    // Marking the user current only sticks once saved; if the save fails the
                    // method falls through and returns null.
                    var result = await InsertOrUpdateUser(user);

                    if (result == true)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike LoginJson, this returns the server response even when login failed, so callers
        /// must check Success; only an exception produces the synthetic no-internet response.
        /// </summary>
        public async Task<ResponseEntity<UserEntity>> Login(LoginEntity loginEntity, bool savePassword)
        {
            try
            {
                // Connect to webservice to get session credentials as a token
                var xml = XmlParser<LoginEntity>.ObjectToXML(loginEntity);
                // The login entity is sent as XML and the reply is parsed from its
                // "ResponseEntity" element; ObjectList[0] is the logged-in user.
                var responseEntity = XmlParser<ResponseEntity<UserEntity>>.XmlToObject(await ApiClient.Connect("login", null, Enumerator.Method.Post, xml, "application/xml"), "ResponseEntity");
                if (responseEntity.Success && responseEntity.ObjectList[0].Token != null)
                {
                    // Build version of the installed app, split into dot-separated parts for the
                    // comparison below.
                    string[] deviceCurrentVersion = AppContainer.Container.Resolve<IBuildNumberProvider>().GetBuildVersion().Split('.');

                    DevicePlatform devicePlatForm = DeviceInfo.Platform;
                    //recuperation des versions et du message depuis le WS
                    string[] APIcurrentVersion = new string[0];
                    string messageVersion = "";
                    if (devicePlatForm == DevicePlatform.Android)
                    {
                        APIcurrentVersion = responseEntity.ObjectList[0].AndroidCurrentVersion.Split('.');
                        messageVersion = responseEntity.ObjectList[0].AndroidUpdateDescription;
                    }
                    else if (devicePlatForm == DevicePlatform.iOS)
                    {
                        APIcurrentVersion = responseEntity.ObjectList[0].IOScurrentVersion.Split('.');
                        messageVersion = responseEntity.ObjectList[0].IOSUpdateDescription;
                    }
                    // Both version strings are read as at least three dot-separated integers.
                    // Example: device 2.3.9 against API 2.4.0: majors equal, minor 3 < 4, so the
                    // update alert is shown with "2.4.0" appended to its title.
                    string versionText = APIcurrentVersion[0] + "." + APIcurrentVersion[1] + "." + APIcurrentVersion[2];
                    //Comparaison des versions theorique de l'API et version local du device
                    if (int.Parse(deviceCurrentVersion[0]) < int.Parse(APIcurrentVersion[0]) || (int.Parse(deviceCurrentVersion[0]) == int.Parse(APIcurrentVersion[0]) && (int.Parse(deviceCurrentVersion[1]) < int.Parse(APIcurrentVersion[1]) || (int.Parse(deviceCurrentVersion[1]) == int.Parse(APIcurrentVersion[1]) && int.Parse(deviceCurrentVersion[2]) < int.Parse(APIcurrentVersion[2])))))
                    {
                        //Si difference on alerte l'utilisateur
                        UserDialogs.Instance.AlertAsync(messageVersion.Replace("{{n}}", "\n"), AppResources.LabelNewApplicationVersionAivalable + versionText);
                    }
                }

                // Same success condition as the version check; the two blocks run one after the
                // other on the same response.
                if (responseEntity.Success && responseEntity.ObjectList[0].Token != null)
                {
                    var user = responseEntity.ObjectList[0];
                    AppCenter.SetUserId(user.Username);

                    // We are not using a Demo User
                    user.IsDemo = false;

                    // Define User as connected
                    user.IsCurrentUser = "CurrentUser";
                    // Both API addresses are overwritten with fixed values on every online login,
                    // whatever the server sent.
                    user.ApiAdresse = "https://api.example/";

                    user.ApiAdresseBackup = "https://api-backup.example/";

                    // Switch language of app
                    string lan = user.Langue;
                    // The preferred language wins over the account language only when it is set
                    // and differs.
                    if (user.Langue != user.PreferedLangue && !string.IsNullOrWhiteSpace(user.PreferedLangue))
                    {
                        lan = user.PreferedLangue;

                    }

                    // SwitchLanguage compares exact uppercase codes, so a lowercase code falls to
                    // the invariant culture.
                    SwitchLanguage(lan);

                    // Switch TimerTime of app
                    SetSyncState(user.IsSyncActivated);

                    // save last connection time
                    user.LastConnectionRequest = DateTime.Now;

                    // save user password and token in secure storage
                    await _accountStoreService.SetToken(user.Username, user.Token);

                    // Save/Update user information
                    if (savePassword == true)
                    {
                        // The password is stored only on request; without it, OfflineLogin cannot
                        // succeed later for this user.
                        await _accountStoreService.SetPwd(user.Username.ToLower(), loginEntity.Password);
                    }

                    // The save result is not checked; the response is returned as successful
                    // either way.
                    var result = await InsertOrUpdateUser(user);

                    // Sends the refreshed user back to the server silently, so no loading progress
                    // is shown during login.
                    await PushUserPreference(user, true);

                    return responseEntity;
                }
                return responseEntity;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new ResponseEntity<UserEntity>() { Message = AppResources.AlertNoInternet, Success = false };
            }
        }

        /// <summary>
        /// Sets the shared sync interval: 1*60*1*1000 = 60,000 ms (one minute) when sync is on,
        /// 86,400,000 ms (one day) when off.
        /// </summary>
        public void SetSyncState(bool isSyncActivated)
        {

            if (isSyncActivated == true)
            {
                Constant.TimerTime = 1 * 60 * 1 * 1000;
            }
            else
            {
                Constant.TimerTime = 24 * 60 * 60 * 1 * 1000;
            }
        }

        /// <summary>
        /// Push user preference
        /// </summary>
        /// <param name="user"></param>
        /// <param name="silent"></param>
        /// <returns></returns>
        public async Task<bool> PushUserPreference(UserEntity user, bool silent = true)
        {
            try
            {
                // One user to update and an empty delete list make up the sync payload, which is
                // sent as XML to the "UserEntity" endpoint.
                var baseSyncInput = new BaseSyncInput<UserEntity, Guid>();
                baseSyncInput.ToUpdate = new List<UserEntity>() { user };
                baseSyncInput.ToDelete = new List<Guid>();
                if (silent != true)
                {
                    // In non-silent mode the shared LoadingInfo tracks this as a single step:
                    // Total 1, Percent 0 now and 1 after a reply.
                    AppContainer.Container.Resolve<LoadingInfo>().Total = 1;
                    AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
                    AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.LabelPreferences.ToLower();
                }
                var xmlInfoSync = baseSyncInput.ToXML();
                var result = await ApiClient.Connect<BaseSyncOuput>("UserEntity", null, Enumerator.Method.Post, xmlInfoSync, null);
         

                // No reply counts as failure; exceptions are reported and also give false.
                if (result == null)
                {
                    return false;
                }

                if (silent == false)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent = 1;
                }

                return result.Success;

            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }


        #endregion

        /// <summary>
        /// return the username of the disconnected user, null on error
        /// </summary>
        /// <returns></returns>
        public async Task<string> Logout()
        {
            try
            {
                // A missing current user makes the next line throw; the catch then returns null.
                var user = await GetUser("CurrentUser");
                user.IsCurrentUser = null;
                await _userRepository.UpdateAsync(user);
                await _accountStoreService.DeleteToken(user.Username, "TokenKey");
                await _accountStoreService.DeletePwd(user.Username.ToLower());
                // Logout puts the sync timer back to the one-day interval used when sync is off.
                Constant.TimerTime = 24 * 60 * 60 * 1 * 1000;
                return user.Username;
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }

        }

        /// <summary>
        /// Errors from the account store are swallowed here, so callers get no signal of failure.
        /// </summary>
        public async Task DeletePwd(string username)
        {
            try
            {
                await _accountStoreService.DeletePwd(username);

            }
            catch (Exception ex)
            {

            }

        }

        #region Add/Remove

        /// <summary>
        /// Expects a current user to exist; GetUser returns null otherwise and reading Token on it
        /// throws.
        /// </summary>
        public async Task<string> GetToken()
        {
            return (await GetUser()).Token;
        }
        #endregion

        /// <summary>
        /// Increments the current user's operation counter and saves it; returns false when nobody
        /// is logged in.
        /// </summary>
        public async Task<bool> AddOperation()
        {
            var user = await GetUser("CurrentUser");

            if (user != null)
            {
                user.OperationCounter += 1;
                return await InsertOrUpdateUser(user);
            }
            return false;
        }

        public async Task<UserEntity> GetLastConnectedUser()
        {
            // Newest LastConnectionRequest first, so element 0 is the most recently connected
            // user, whether or not still marked current.
            var myList = (await _userRepository.GetAllAsync(false)).OrderByDescending(us => us.LastConnectionRequest).ToList();

            if (myList == null || myList == new List<UserEntity>() || !myList.Any())
            {
                return null;
            }

            return myList[0];
        }

        #region Resynchronisation


        /// <summary>
        /// With no username the current user is checked; with a username, that user's ReSync flag
        /// is honoured as well.
        /// </summary>
        public async Task<bool> ShouldRefreshData(string username = null)
        {
            UserEntity user;
            if (username == null)
            {
                user = await GetUser();
            }
            else
            {
                user = await GetByUsername(username);
            }

            if (user != null)
            {
                // Si la derniere sync totale est expiree
                var shouldRefresh = user.LastConnectionRequest < DateTime.Now.Date.AddDays(-3) ||
                                    (user.LastFullSync == default(DateTime) || user.LastFullSync < DateTime.Now.AddDays(-3));

                // Forcer la re-synchro du user
                if (username != null)
                {
                    shouldRefresh |= user.ReSync;
                }

                return shouldRefresh;
            }

            // An unknown or missing user always needs a refresh.
            return true;
        }

        public async Task<UserEntity> GetByUsername(string username)
        {
            return await _userRepository.GetAsync(us => us.Username == username);
        }

        #endregion



        /// <summary>
        /// Maps "DE" to de-DE, "FR" to fr and "NL" to nl-BE for both resource sets; any other code
        /// sets only this app's resources to the invariant culture and leaves the shared library
        /// culture as it was.
        /// </summary>
        public void SwitchLanguage(string LanguageCode)
        {
            if (LanguageCode == "DE")
            {
                AppResources.Culture = new System.Globalization.CultureInfo(LanguageCode.ToLower() + "-DE");
                SyneRex.CoreShared.Localisation.AppResources.Culture = new System.Globalization.CultureInfo(LanguageCode.ToLower() + "-DE");
            }
            else if (LanguageCode == "FR")
            {
                AppResources.Culture = new System.Globalization.CultureInfo(LanguageCode.ToLower());
                SyneRex.CoreShared.Localisation.AppResources.Culture = new System.Globalization.CultureInfo(LanguageCode.ToLower());
            }
            else if (LanguageCode == "NL")
            {
                AppResources.Culture = new System.Globalization.CultureInfo(LanguageCode.ToLower() + "-BE");
                SyneRex.CoreShared.Localisation.AppResources.Culture = new System.Globalization.CultureInfo(LanguageCode.ToLower() + "-BE");

            }
            else
            {
                AppResources.Culture = System.Globalization.CultureInfo.InvariantCulture;

            }
        }


        /// <summary>
        /// Push preference of the current user
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PushUserPreference()
        {
            // Pushes the current user silently, through the default of the overload above.
            var user = await GetUser();
            var result = await PushUserPreference(user);
            return result;
        }


        /// <summary>
        /// when the sync is completed store the date of the full sync
        /// </summary>
        /// <param name="result">true if success, false if error</param>
        /// <returns></returns>
        public async Task<bool> SyncIsCompleted(bool result = true)
        {
            // A failed sync resets LastFullSync to the default value, which makes
            // ShouldRefreshData return true next time.
            var user = await GetUser();
            if (user != null)
            {
                if (result)
                {
                    user.LastFullSync = DateTime.Now;
                }
                else
                {
                    user.LastFullSync = default(DateTime);
                }

                return await InsertOrUpdateUser(user);
            }

            return false;
        }


        #region SaveAsync

        public async Task<bool> DeleteUser(UserEntity user)
        {
            var result = await _userRepository.DeleteAsync(user);
            return result;
        }

        /// <summary>
        /// Update first and insert only if the update reports failure. A newly inserted user gets
        /// an unset LastFullSync, so ShouldRefreshData will ask for a full sync.
        /// </summary>
        public async Task<bool> InsertOrUpdateUser(UserEntity user)
        {
            var result = await _userRepository.UpdateAsync(user); ;
            if (!result)
            {
                user.LastFullSync = default(DateTime);
                result = await _userRepository.InsertAsync(user);
            }

            return result;
        }

        #endregion


        #region Web Service User DAL



        /// <summary>
        /// Send a mail to the helpdesk
        /// </summary>
        /// <param name="sendDatabase">true ==> la bdd sera envoyé avec le mail. false ==> uniquement le mail sera envoyé</param>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task<bool> SendMailToHelpDesk(MailEntity mail, bool sendDatabase = false, UserEntity user = null)
        {
            try
            {
                // Stays true when no database is sent, so only the mail result decides the
                // outcome.
                var sendDatabaseSuccess = true;
                if (sendDatabase == true)
                {
                    // The uploaded file name is the operator number (or "anonymous"), an
                    // underscore, the username (empty with no user), an underscore and a sortable
                    // timestamp with ".db"; with no user it reads "anonymous__<timestamp>.db".
                    sendDatabaseSuccess = await ApiClient.SendFile("debugtools/uploaddatabase", (user?.Numero_Operateur ?? "anonymous") + "_" + user?.Username + "_" + DateTime.Now.ToString("s") + ".db", _dataBaseInfoManager.CopyDatabase(), "application/xml");
                }

                // Every helpdesk mail from here is tagged as coming from the "Melreza" app.
                mail.AppMobileConcerned = "Melreza";

                // Send the mail to the helpdesk webservice
                var xml = XmlParser<MailEntity>.ObjectToXML(mail);
                // The mail is sent even when the database upload failed; both results are checked
                // only afterwards.
                var responseEntity = await ApiClient.Connect<ResponseEntity<string>>("MailToHelpdesk", "", Enumerator.Method.Post, xml);

                // Either failure gives false, so true means both the upload (if asked) and the
                // mail succeeded.
                if (sendDatabaseSuccess == false)
                {
                    return false;
                }

                if (responseEntity.Success == false)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }

        }


        #endregion


        #region Base functions

        /// <summary>
        /// Applies the same preferred-over-account language rule as the login methods to a given
        /// user.
        /// </summary>
        public void SwitchLanguage(UserEntity user)
        {
            string lan = user.Langue;
            if (user.Langue != user.PreferedLangue && !string.IsNullOrWhiteSpace(user.PreferedLangue))
            {
                lan = user.PreferedLangue;

            }
            SwitchLanguage(lan);
        }

        public async Task<bool> IsConnected()
        {
            // Success here tells whether the stored token is still accepted by the server; a
            // refused token (401) or no answer gives no response at all.
            return (await ApiClient.Connect<ResponseEntity<string>>("/IsMyTokenLidget/QuestionMark"))?.Success == true;
        }

        #endregion


        #region Web Service BO - Between Origins


        /// <summary>
        /// JSON login against the common API. A reply without data or token returns null rather
        /// than the response. An exception returns a response with one Error titled with the
        /// no-internet message.
        /// </summary>
        public async Task<StandardJsonResponse<UserEntity>> LoginJson(LoginEntity loginEntity, bool savePassword)
        {
            try
            {
                // Connect to webservice to get session credentials as a token
                string body = JsonConvert.SerializeObject(loginEntity);

                Dictionary<string, string> headers = new Dictionary<string, string>();
                // Basic authentication: the ASCII bytes of "identifier:password" encoded in
                // Base64, sent alongside the JSON body.
                headers["Authorization"] = "Basic " + System.Convert.ToBase64String(Encoding.ASCII.GetBytes($"{loginEntity.Identifiant}:{loginEntity.Password}"));

                var responseEntity = await ApiClient.ConnectJSON<StandardJsonResponse<UserEntity>>("user/login", null, Enumerator.Method.Post, body, headers, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);

                // After this check the steps match the XML Login: API addresses, language, sync
                // interval, token, optional password, local save and a silent preference push.
                if (responseEntity.Data != null && responseEntity.Data.Token != null)
                {
                    var user = responseEntity.Data;
                    AppCenter.SetUserId(user.Username);

                    // We are not using a Demo User
                    user.IsDemo = false;

                    // Define User as connected
                    user.IsCurrentUser = "CurrentUser";
                    user.ApiAdresse = "https://api.example/";

                    user.ApiAdresseBackup = "https://api-backup.example/";

                    // Switch language of app
                    string lan = user.Langue;
                    if (user.Langue != user.PreferedLangue && !string.IsNullOrWhiteSpace(user.PreferedLangue))
                    {
                        lan = user.PreferedLangue;
                    }

                    SwitchLanguage(lan);

                    // Switch TimerTime of app
                    SetSyncState(user.IsSyncActivated);

                    // save last connection time
                    user.LastConnectionRequest = DateTime.Now;

                    // save user password and token in secure storage
                    await _accountStoreService.SetToken(user.Username, user.Token);

                    // Save/Update user information
                    if (savePassword == true)
                    {
                        await _accountStoreService.SetPwd(user.Username.ToLower(), loginEntity.Password);
                    }

                    await InsertOrUpdateUser(user);

                    await PushUserPreference(user, true);

                    return responseEntity;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new StandardJsonResponse<UserEntity>()
                {
                    Errors = new List<Error>()
                    {
                        new Error()
                        {
                            Title = AppResources.AlertNoInternet
                        }
                    }
                };
            }
        }

        #endregion


        #region Affiliation

        /// <summary>
        /// The server is asked only when online and the cached affiliation is empty or a refresh is
        /// forced; otherwise the cached value is used.
        /// </summary>
        public async Task<string> GetAffiliation(bool forceRefresh = false)
        {
            try
            {
                var currentUser = await GetUser("CurrentUser");

                try
                {
                    if (CrossConnectivity.Current.IsConnected && (currentUser.Affiliation == null || forceRefresh))
                    {
                        // The fetched affiliation is saved through the base repository so later
                        // calls can answer offline.
                        currentUser.Affiliation = (await ApiClient.ConnectJSON<StandardJsonResponse<string>>("UserEntity/",
                            "MyAffiliation", Enumerator.Method.Get, null, null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl)).Data;
                        await Repository.UpdateAsync(currentUser);
                    }
                    else
                    {
                        // Offline with no cached value, "VELVALIN" is used. That value is only set
                        // on the object and is not saved.
                        currentUser.Affiliation = string.IsNullOrEmpty(currentUser.Affiliation) ? "VELVALIN" : currentUser.Affiliation;
                    }
                }
                catch (Exception ex)
                {
                }
                // Errors in the inner block are swallowed, so a failed fetch still returns
                // whatever affiliation the user already had.
                return currentUser.Affiliation;
            }
            catch (Exception ex)
            {
            }
            // This is only reached when the outer block throws, for example when there is no
            // current user, and it returns "Velvalin" in this casing.
            return await Task.FromResult("Velvalin");
        }
        #endregion


        #region Lock



        public async Task DisconnectAndPopupLogin()
        {
            // The login popup is pushed only if one is not already on the popup stack, so repeated
            // calls do not stack several login screens.
            bool isPopupActive = PopupNavigation.PopupStack.Any(popup => popup.GetType() == typeof(PopUpLogin));

            if (!isPopupActive)
            {
                // Navigation must run on the UI thread; the push is fire-and-forget and the method
                // returns before the popup appears.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _ = Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(new PopUpLogin());
                });
            }
        }

        /// <summary>
        /// Asks the server to start a password reset for the identifier under the "Melreza" app
        /// code; a missing reply counts as false.
        /// </summary>
        public async Task<bool> RequestNewPassword(string identifiant)
        {
            var codeApp = "";

            {
                codeApp = "Melreza";
            }

            var respond = await ApiClient
                .Connect<ResponseEntity<string>>("/Challenge/Password/Request/" + identifiant + "/" + codeApp);

            return respond != null && respond.Success;

        }

        /// <summary>
        /// Returns the server's message for the code check, or the literal string "NULL" when there
        /// is no reply, so callers compare strings rather than test for null.
        /// </summary>
        public async Task<string> mobileCheckTheVerificationCode(string identifiant, string verificationCode)
        {
            var respond = await ApiClient
                .Connect<ResponseEntity<string>>("/Challenge/Password/Request/checkCodeValidation/" + identifiant + "/" + verificationCode);

            return respond != null ? respond.Message : "NULL";

        }

        /// <summary>
        /// Sends identifier, new password and validation code as XML to the mobile password-change
        /// endpoint; true only when a parsed reply reports success.
        /// </summary>
        public async Task<bool> PasswordLDAPChangeByIdentifiant(string identifiant, string password, string codeValidation)
        {
            var xml = XmlParser<NewPasswordRequestEntity>
                .ObjectToXML(new NewPasswordRequestEntity() { Identifiant = identifiant, Password = password, CodeValidation = codeValidation });
            var responseEntity = XmlParser<ResponseEntity<NewPasswordRequestEntity>>.XmlToObject(await ApiClient.Connect("/Challenge/Password/MobileChangePassword", null, Enumerator.Method.Post, xml, "application/xml"), "ResponseEntity");
            return responseEntity != null && responseEntity.Success;

        }


        #endregion

    }
}
