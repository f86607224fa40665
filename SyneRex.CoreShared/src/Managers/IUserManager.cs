/*
 * Declares the user contract layered on a generic sync manager for UserEntity keyed by Guid:
 * online and offline login, logout, stored password removal, preference push, language switching,
 * sync state, user storage, connection checks and help-desk mail. Only signatures appear here, so
 * behavior belongs to implementations.
 */
using System;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.Models;

namespace SyneRex.CoreShared.Managers
{
    public interface IUserManager : IBaseSyncManager<UserEntity, Guid>
    {
        Task<UserEntity> GetLastConnectedUser();

        /// <summary>
        /// Without an argument, current is the string "CurrentUser".
        /// </summary>
        Task<UserEntity> GetUser(string current = "CurrentUser");

        /// <summary>
        /// Both login variants take the same input and a flag for saving the password, but they
        /// return different wrapper types.
        /// </summary>
        Task<ResponseEntity<UserEntity>> Login(LoginEntity loginEntity, bool savePwd);

        Task<StandardJsonResponse<UserEntity>> LoginJson(LoginEntity loginEntity, bool savePassword);

        Task<bool> PushUserPreference(UserEntity user, bool silent);

        Task<bool> PushUserPreference();

        void SwitchLanguage(string LanguageCode);

        void SwitchLanguage(UserEntity user);

        void SetSyncState(bool isSyncActivated);

        Task<bool> AddOperation();

        Task<string> Logout();

        Task DeletePwd(string username);

        Task<UserEntity> OfflineLogin(LoginEntity loginEntity);

        Task<bool> ShouldRefreshData(string username = null);

        Task<UserEntity> GetByUsername(string username);

        Task<bool> SyncIsCompleted(bool result = true);

        Task<bool> DeleteUser(UserEntity user);

        Task<bool> InsertOrUpdateUser(UserEntity user);

        Task<bool> SendMailToHelpDesk(MailEntity mail, bool sendDatabase = false, UserEntity user = null);

        Task<bool> IsConnected();

        Task<string> GetAffiliation(bool forceRefresh = false);

        Task DisconnectAndPopupLogin();
    }
}
