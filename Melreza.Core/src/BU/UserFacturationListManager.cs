/*
 * Keeps the locally stored accounting entries (ATAccount) in line with the last connected user.
 * Download loads that user and deletes stored entries whose operator number differs. It then
 * requests the user's entries from the API and inserts or updates each one with the Sent state.
 * Results of the repository calls are combined with a logical AND. An exception makes a method
 * return false. GetAllFacturationList returns every stored row.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    public class UserFacturationListManager : IUserFacturationListManager
    {
        #region Attributs

        private IUserFacturationRepository _facturationRepository;
        private IUserManager _userManager;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UserFacturationListManager" /> class.
        /// </summary>
        public UserFacturationListManager(
            IUserFacturationRepository facturationRepository,
            IUserManager userManager)
        {
            _facturationRepository = facturationRepository;
            _userManager = userManager;
        }

        #endregion

        #region Members functions

        /// <summary>
        /// get user facturation list
        /// </summary>
        /// <returns>list of ATAccount</returns>
        public async Task<List<ATAccount>> GetAllFacturationList()
        {
            // The awaited result is cast to List<ATAccount>, so this works only when the
            // repository returns that concrete type.
            return (List<ATAccount>)await _facturationRepository.GetAllAsync();
        }

        /// <summary>
        /// Delete all old userfacturation that don't mach with the new user.
        /// </summary>
        /// <param name="user">the new user</param>
        /// <returns>true if deleted else false</returns>
        public async Task<bool> Delete_old_facturation(UserEntity user)
        {
            try
            {
                var _facturationManager = AppContainer.Container.Resolve<IUserFacturationListManager>();
                // Stored entries are read through the manager resolved from the container, and the
                // call waits synchronously on the task. They are copied into a new collection
                // before any deletion.
                var result = new ObservableCollection<ATAccount>(Task.Run(() => _facturationManager.GetAllFacturationList()).Result);
                var success = true;
                foreach (var item in result)
                {
                    // Entries of the given user are kept. Every other entry is deleted, and the
                    // non-short-circuit & still attempts each delete after a failure. For example,
                    // the results true, false, true give false.
                    if (item.OperatorNumber != user.Numero_Operateur)
                        success = success & await _facturationRepository.DeleteAsync(item);
                }
                return success;
            }
            catch (Exception)
            {
                // Any exception, including one from the lookup, gives false.
                return false;
            }
            
        }

        public async Task<bool> Download()
        {
            try
            {
                var user = await _userManager.GetLastConnectedUser();
                // Old entries are deleted before the download, and the delete result is ignored,
                // so the returned value reflects only the inserts.
                await Delete_old_facturation(user);
                var success = true;
                // The endpoint path ends with the user's operator number.
                var response = await ApiClient.Connect<ResponseEntity<ATAccount>>("/accounting/" + user.Numero_Operateur);

                // A null or unsuccessful response skips the inserts, and success stays true.
                if (response != null && response.Success)
                {
                    foreach (var item in response.ObjectList)
                        success = success & await _facturationRepository.InsertOrUpdateAsync(item, Enumerator.TransmitState.Sent);
                }
                return success;
            }
            catch(Exception)
            {
                // Any exception, such as a failed user lookup or request, gives false.
                return false;
            }
            
        }
        
        #endregion
    }
}
