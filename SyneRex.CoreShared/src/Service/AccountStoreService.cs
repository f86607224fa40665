/*
 * Keeps tokens, passwords and an encryption key pair in Xamarin.Essentials SecureStorage. Each
 * service id ("TokenKey", "PwdKey", "AesKey", "IVKey") holds a JSON list of Account objects.
 * Saving reads the list, replaces any entry with the same username and writes the list back.
 * SetKey works on the account last set by SetToken or SetPwd on the same instance, so one of those
 * must run first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Linq;
using Xamarin.Essentials;
using System.Collections.Concurrent;
using SyneRex.CoreShared.Service;

namespace SyneRex.CoreShared.Service
{
	public class AccountStoreService : IAccountStoreService
	{
		/// <summary>
		/// Null until SetToken or SetPwd runs; SetKey depends on it.
		/// </summary>
		private Account _currentAccount;
		public static async Task SaveAsync(Account account, string serviceId)
		{
			var accounts = await FindAccountsForServiceAsync(serviceId);
			// Replacement by username keeps at most one entry per user under each service id.
			accounts.RemoveAll(a => a.Username == account.Username);
			accounts.Add(account);

			var serializedAccounts = JsonConvert.SerializeObject(accounts);
			await SecureStorage.SetAsync(serviceId, serializedAccounts);
		}

		public static async Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
		{
			var serializedAccounts = await SecureStorage.GetAsync(serviceId);
			List<Account> accounts;
			try
			{
				// Any deserialization failure, including an absent stored value, yields an empty
				// list.
				accounts = JsonConvert.DeserializeObject<List<Account>>(serializedAccounts);
			}
			catch
			{
				accounts = new List<Account>();
			}

			return accounts;
		}

		/// <summary>
		/// Shared removal path; DeletePwd reuses it with the "PwdKey" service id.
		/// </summary>
		public async Task DeleteToken(string username, string serviceId = "TokenKey")
		{
			var accounts = await FindAccountsForServiceAsync(serviceId);
			accounts.RemoveAll(a => a.Username == username);

			var serializedAccounts = JsonConvert.SerializeObject(accounts);
			await SecureStorage.SetAsync(serviceId, serializedAccounts);
		}

		public async Task<string[]> GetKey()
		{
			// Only the first account in each list is read, whoever it belongs to.
			var accountAes = (await FindAccountsForServiceAsync("AesKey")).FirstOrDefault();
			var accountIv = (await FindAccountsForServiceAsync("IVKey")).FirstOrDefault();
			if (accountAes == null || accountIv == null)
			{
				return null;
			}
			// Always two entries, AES at index 0 and IV at index 1; a missing property gives null
			// in its slot.
			var keys = new string[] { accountAes.Properties.ContainsKey("AesKey") ? accountAes.Properties["AesKey"] : null, accountIv.Properties.ContainsKey("IVKey") ? accountIv.Properties["IVKey"] : null };
			return keys;
		}

		public async Task SetKey(string[] keys)
		{
			// Dictionary.Add throws if the current account already has these keys, so one SetKey
			// per account set by SetToken or SetPwd.
			_currentAccount.Properties.Add("AesKey", keys[0]);
			_currentAccount.Properties.Add("IVKey", keys[1]);
			// Both keys are stored in one account object under both service ids; that object holds
			// only the keys and the username, not the login value.
			var keyAccount = new Account(_currentAccount.Username, new Dictionary<string, string> { { "AesKey", keys[0] }, { "IVKey", keys[1] } });
			// Each key service id is overwritten with a one-entry list, so only one user's keys
			// are kept at a time.
			await SecureStorage.SetAsync("AesKey", JsonConvert.SerializeObject(new List<Account> { keyAccount }));
			await SecureStorage.SetAsync("IVKey", JsonConvert.SerializeObject(new List<Account> { keyAccount }));
		}

		public async Task<string> GetToken(string userName)
		{
			// First account whose username matches; null when none is stored.
			var account = (await FindAccountsForServiceAsync("TokenKey")).Where(acc => acc.Username == userName).FirstOrDefault();
			if (account == null)
			{
				return null;
			}
			return account.Properties.ContainsKey("TokenKey") ? account.Properties["TokenKey"] : null;
		}

		public async Task SetToken(string username, string token)
		{
			// Empty or null input is ignored silently and stores nothing.
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(token))
			{
				return;
			}
			// Becomes the current account, so a later SetKey attaches keys to this user.
			_currentAccount = new Account(username, new Dictionary<string, string> { { "TokenKey", token } });
			await SaveAsync(_currentAccount, "TokenKey");
		}

		public async Task SetPwd(string username, string pwd)
		{
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(pwd))
			{
				return;
			}
			// Same pattern as SetToken, under the "PwdKey" service id; it also replaces the
			// current account.
			_currentAccount = new Account(username, new Dictionary<string, string> { { "PwdKey", pwd } });
			await SaveAsync(_currentAccount, "PwdKey");
		}

		public async Task<string> GetPwd(string username)
		{
			var account = (await FindAccountsForServiceAsync("PwdKey")).Where(acc => acc.Username == username).FirstOrDefault();
			if (account == null)
			{
				return null;
			}
			return account.Properties.ContainsKey("PwdKey") ? account.Properties["PwdKey"] : null;
		}

		public async Task DeletePwd(string username)
		{
			// Passwords are removed through the same list-rewrite path as tokens.
			await DeleteToken(username, "PwdKey");
		}

	}
}
