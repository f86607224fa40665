using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Manager for the Lots
    /// </summary>
    public class LotManager : BaseSyncManager<LotEntity, Guid>, ILotManager
    {
        /// <summary>
        /// The lot repository
        /// </summary>
        private ILotRepository _lotRepository;
        
        /// <summary>
        /// The melreza manager
        /// </summary>
        private IMelrezaManager _melrezaManager;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LotManager"/> class.
        /// </summary>
        /// <param name="lotRepository">The lot repository.</param>
        /// <param name="melrezaRepo">The melreza repo.</param>
        public LotManager(ILotRepository lotRepository, IMelrezaManager melrezaRepo) : base(lotRepository)
        {
            _lotRepository = lotRepository;
            _melrezaManager = melrezaRepo;
        }
        
        /// <summary>
        /// Return a Lot with the given id
        /// </summary>
        /// <param name="id">The identifier od the lot</param>
        /// <returns>A <see cref="LotEntity"/></returns>
        public override Task<LotEntity> Get(Guid id)
        {
            return GetOne(id);
        }
        
        /// <summary>
        /// Return a Lot with the given id
        /// </summary>
        /// <param name="id">THe identifier of the lot</param>
        /// <returns>A <see cref="LotEntity"/></returns>
        public async Task<LotEntity> GetOne(Guid id)
        {
            LotEntity lot;
            
            lot = await _lotRepository.GetAsync(l => l.Id == id);
            // GetAsync may return no lot for an unknown id, and this line would then throw when
            // setting MelrezaList.
            lot.MelrezaList = await _melrezaManager.GetAllFromLotNumber(id);
            
            return lot;
        }
        
        /// <summary>
        /// Retourne all the Lots that are not in quarantine
        /// </summary>
        /// <returns>A list of <see cref="LotEntity"/></returns>
        public async Task<List<LotEntity>> GetAllNotInQuarantine()
        {
            List<LotEntity> listLot = new List<LotEntity>();
            // Quarantine filtering happens after the operator filter in GetAll.
            listLot = (await GetAll()).Where(l => !l.IsQuarantine).ToList();
            return listLot;
        }
        
        /// <summary>
        /// Retourn all the lots
        /// </summary>
        /// <param name="withDeleted">withDelete value</param>
        /// <returns>IEnumerable of LotEntity/returns>
        public override async Task<IEnumerable<LotEntity>> GetAll(bool withDeleted = false)
        {
            var userManager = AppContainer.Container.Resolve<IUserManager>();
            // The "CurrentUser" key selects the logged-in operator; with no such user, currentUser
            // is null and the next line throws.
            UserEntity currentUser = await userManager.GetUser("CurrentUser");
            
            string currentOperatorNumber = currentUser.Numero_Operateur;
            
            // Lots are kept only when their Numero_Operateur equals the current user's, so lots
            // belonging to other operators on the same device are never returned. The withDeleted
            // argument is not passed on to the repository.
            return (await _lotRepository.GetAllAsync()).Where(lot => lot.Numero_Operateur == currentOperatorNumber).ToList();
        }
        
        /// <summary>
        /// Retourn all the lots including their melrezaList
        /// </summary>
        /// <returns>IEnumerable of LotEntity/returns>
        public async Task<IEnumerable<LotEntity>> GetAllWithChildren()
        {
            var listLot = await GetAll();
            
            foreach (LotEntity lot in listLot)
            {
                // One melreza query is made per lot, so N lots cost N+1 local queries.
                lot.MelrezaList = await _melrezaManager.GetAllFromLotNumber(lot.Id);
            }
            
            return listLot;
        }
        
        /// <summary>
        /// Save or update the lot in the local DB with a specified TransmitState
        /// </summary>
        /// <param name="entity">the lot to save</param>
        /// <param name="transmitState">the transmitState </param>
        /// <returns>True if successfull</returns>
        public override async Task<bool> InsertOrUpdate(LotEntity entity, TransmitState transmitState)
        {
            return await InsertOrUpdateAsync(entity, transmitState);
        }
        
        /// <summary>
        /// Save or update the lot in the local DB with a default Transmit state
        /// </summary>
        /// <param name="entity">the lot to save</param>
        /// <returns>True if successfull</returns>
        public override async Task<bool> InsertOrUpdate(LotEntity entity)
        {
            return await InsertOrUpdateAsync(entity);
        }
        /// <summary>
        /// Save or update the lot in the local DB
        /// </summary>
        /// <returns>True if successfull</returns>
        /// <param name="lot">The lot to save</param>
        /// <param name="state">The Transmit state</param>
        public async Task<bool> InsertOrUpdateAsync(LotEntity lot, TransmitState state = TransmitState.Updated)
        {
            bool success;
            
            success = await _lotRepository.InsertOrUpdateAsync(lot, state);
            // Non-short-circuit & is used so AddOperation always runs, even when the repository
            // save failed.
            success = success & await AppContainer.Container.Resolve<IUserManager>().AddOperation();
            
            // Bovins are relinked after the lot row is written, and the result of UpdateLot does
            // not affect the returned success.
            await _melrezaManager.UpdateLot(lot.MelrezaList, lot.Id);
            
            return success;
        }
        
        /// <summary>
        /// Save or update all the given lots in the Local DB
        /// </summary>
        /// <param name="entity">The list of lots</param>
        /// <param name="transmitState">state param</param>
        /// <returns>True if successfull</returns>
        public override async Task<bool> InsertOrUpdateAll(IEnumerable<LotEntity> entity, TransmitState transmitState)
        {
            return await InsertOrUpdateAsync(entity, transmitState);
        }
        
        /// <summary>
        /// Save or update all the given lots in the Local DB
        /// </summary>
        /// <param name="entity">The list of lots</param>
        /// <returns>True if successfull</returns>
        public override async Task<bool> InsertOrUpdateAll(IEnumerable<LotEntity> entity)
        {
            return await InsertOrUpdateAsync(entity);
        }

        /// <summary>
        /// Save or update all the given lots in the Local DB
        /// </summary>
        /// <param name="lotList">The list of lots</param>
        /// <param name="state">state param</param>
        /// <returns>True if successfull</returns>
        public async Task<bool> InsertOrUpdateAsync(IEnumerable<LotEntity> lotList, TransmitState state = TransmitState.Updated)
        {
            bool success = true;
            
            foreach (LotEntity lot in lotList)
            {
                // When UpdateLot reports failure, the lot is saved as Updated rather than with the
                // requested state, so it is pushed again on the next sync. For example, a Download
                // that fails to relink bovins leaves the lot Updated instead of Synchronized.
                if (!await _melrezaManager.UpdateLot(lot.MelrezaList, lot.Id))
                {
                    success = success & await _lotRepository.InsertOrUpdateAsync(lot, TransmitState.Updated);
                }
                else
                {
                    success = success & await _lotRepository.InsertOrUpdateAsync(lot, state);
                }
                
                // One operation is recorded per lot, so a list of 3 lots adds 3 operations. An
                // empty list records none and returns true.
                success = success & await AppContainer.Container.Resolve<IUserManager>().AddOperation();
            }
            
            return success;
        }
        
        /// <summary>
        /// Download the list of lots distant DB and update in the local If a lot with the same reference exist, the lot is updated othrwise inserted
        /// </summary>
        /// <returns>True if successfull</returns>
        public async Task<bool> Download()
        {
            try
            {
                ResponseEntity<LotEntity> result;
                bool success;
                
                // The download response is parsed from XML, with the ResponseEntity type name as
                // the root element name.
                result = XmlParser<ResponseEntity<LotEntity>>.XmlToObject(await ApiClient.Connect(nameof(LotEntity)), nameof(ResponseEntity<LotEntity>));
                
                success = result.Success;
                
                // Downloaded lots are stored as Synchronized so they are not pushed back, except
                // those whose melreza relinking fails.
                success = success & await InsertOrUpdateAsync(result.ObjectList, TransmitState.Synchronized);
                
                return success;
            }
            catch (SynchronizationException ex)
            {
                // Synchronization errors are rethrown tagged with this manager's name; every other
                // error ends as false.
                throw new SynchronizationException(GetType().Name, ex);
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Push all the data to the distant DB
        /// </summary>
        /// <returns>True if successfull</returns>
        public async Task<bool> Push()
        {
            try
            {
                bool success = true;
                
                var data = await GetData();
                
                string xml = data.ToXML();
                
                BaseSyncOuput result = await ApiClient.Connect<BaseSyncOuput>(nameof(LotEntity), null, Method.POST, xml);
                
                // A null response counts as a failed push, and nothing local is changed.
                if (result == null)
                {
                    return false;
                }
                
                success &= result.Success;
                
                if (result.Success)
                {
                    // Deleted lots are removed permanently only after the server accepts the push;
                    // on failure they stay marked Deleted and are sent again next time.
                    await Doom(data.ToDelete);
                    
                    // Select is lazy, so TransmitState is set on each entity only as
                    // InsertOrUpdateAsync enumerates it.
                    var objectList = data.ToUpdate.Select(ent =>
                                                          {
                        ent.TransmitState = TransmitState.Synchronized;
                    
                        return ent;
                    });
                    
                    // Uploaded lots are rewritten as Synchronized so GetData no longer picks them
                    // up.
                    success = success & await InsertOrUpdateAsync(objectList, TransmitState.Synchronized);
                }
                
                return success;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Get all data to sync
        /// </summary>
        /// <returns>A <see cref="BaseSyncInput{T, R}"/></returns>
        public async Task<BaseSyncInput<LotEntity, Guid>> GetData()
        {
            List<LotEntity> _toBeUploaded = new List<LotEntity>();
            List<Guid> _toBeDeleted = new List<Guid>();
            
            // Only lots in the Updated state are uploaded, and their melreza lists are loaded so
            // children go along with them.
            _toBeUploaded.AddRange((await GetAllWithChildren()).Where(result => result.TransmitState == TransmitState.Updated));
            // GetAllAsync(true) includes deleted rows; that is needed because only rows in the
            // Deleted state supply ids for removal. Unlike the upload list, this one is not
            // filtered by operator.
            _toBeDeleted.AddRange((await _lotRepository.GetAllAsync(true)).Where(result => result.TransmitState == TransmitState.Deleted).Select(result => result.Id));
            
            return new BaseSyncInput<LotEntity, Guid>() { ToUpdate = _toBeUploaded, ToDelete = _toBeDeleted };
        }
        
        /// <summary>
        /// Delete permently lots
        /// </summary>
        /// <param name="lotList">The list of lot to delte</param>
        /// <returns>True if successfull</returns>
        public async Task<bool> Doom(List<Guid> lotList)
        {
            int check = 0;
            
            foreach (Guid id in lotList)
            {
                // Id is passed as a query parameter, not formatted into the SQL. Ids with no
                // matching row still count toward check.
                await _lotRepository.ExecuteAsync($"DELETE FROM {nameof(LotEntity)} WHERE Id=?", new object[] { id });
                check++;
            }
            
            // check is incremented once per id, so this always returns true unless ExecuteAsync
            // throws.
            if (check == lotList.Count)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Execute a query in the underline DB
        /// </summary>
        /// <param name="query">Query to be executer</param>
        /// <param name="param">param</param>
        /// <returns>A <see cref="Task{TResult}"/></returns>
        public async Task<int> ExecuteAsync(string query, object[] param)
        {
            return await _lotRepository.ExecuteAsync(query, param);
        }
        
        /// <summary>
        /// Pulllast data from distant DB
        /// </summary>
        /// <returns>A <see cref="BaseSyncOneWayOutput{T, R}"/></returns>
        public async Task<BaseSyncOneWayOutput<LotEntity, string>> Pull()
        {
            try
            {
                // The server receives the ids already held for the current operator, so it can
                // work out what is new for this device.
                BaseSyncInput<LotEntity, Guid> entityToPull = new BaseSyncInput<LotEntity, Guid>()
                {
                    ExistingIds = (await GetAll()).Select(lot => lot.Id).ToList()
                };
                
                string xml = entityToPull.ToXML();
                
                var response = await ApiClient.Connect<BaseSyncOneWayOutput<LotEntity, string>>(nameof(LotEntity), null, Method.POST, xml);
                
                return response;
            }
            catch (Exception ex)
            {
                BaseSyncOneWayOutput<LotEntity, string> res = new BaseSyncOneWayOutput<LotEntity, string>();
                
                res.Message = ex.Message;
                res.Success = false;
                
                return res;
            }
        }
        
        /// <summary>
        /// Insert a lot in quarantine to the DB, including all its bovins
        /// </summary>
        /// <param name="lot">The lot to be inserted in Quarantine</param>
        /// <returns>True if successfull</returns>
        public async Task<bool> InsertQuarantineLot(LotEntity lot)
        {
            bool success;
            
            // This save already records one operation, so a quarantine insert adds two operations
            // in all.
            success = await InsertOrUpdateAsync(lot, state: TransmitState.Updated);
            
            // Only bovins missing from the local DB are inserted; existing ones are left as they
            // are before relinking.
            foreach (var melreza in lot.MelrezaList)
            {
                var melrezaInLocalDB = (await _melrezaManager.Query("Id = ?", new object[] { melreza.Id })).FirstOrDefault();
                if (melrezaInLocalDB == null)
                {
                    success = success & await _melrezaManager.InsertOrUpdate(melreza);
                }
            }
            
            success = success & await AppContainer.Container.Resolve<IUserManager>().AddOperation();
            // UpdateLot runs here a second time, after the missing bovins exist locally; the first
            // run inside InsertOrUpdateAsync happened before they were inserted.
            success = success & await _melrezaManager.UpdateLot(lot.MelrezaList, lot.Id);
            
            return success;
        }
    }
}
