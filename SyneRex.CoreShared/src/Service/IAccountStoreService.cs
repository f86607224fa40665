/*
 * Stores tokens and passwords per username, plus a string array of keys that is not tied to a
 * username; every operation is asynchronous.
 */
using System.Threading.Tasks;

namespace SyneRex.CoreShared.Service
{
    public interface IAccountStoreService
    {
        Task<string> GetToken(string username);
        Task SetToken(string username, string token);

        /// <summary>
        /// Unlike the other removals, this one takes a service id that defaults to "TokenKey".
        /// </summary>
        Task DeleteToken(string username, string serviceId = "TokenKey");

        Task<string[]> GetKey();
        Task SetKey(string[] keys);

        Task SetPwd(string username, string pwd);
        Task<string> GetPwd(string username);
        Task DeletePwd(string username);
    }
}
