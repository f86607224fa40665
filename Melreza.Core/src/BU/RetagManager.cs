/*
 * Keeps retag records in the local repository for the signed-in operator and sends pending ones to
 * the web service. Saves stamp the current operator number and store the Boucle list as JSON,
 * which GetAll turns back into objects. GetData then picks the operator's PENDING records to
 * upload and year-old FAILED records to purge. Push posts each pending record as XML, records the
 * returned notification number or an error status, and saves the outcome so that only PENDING
 * records are sent again. The remaining lookups either delegate to the repository or throw
 * NotSupportedException.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Models.Notification.SubEntity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    public class RetagManager : BaseSyncManager<RetagEntity, Guid>, IRetagManager
    {
        private IRetagRepository _retagRepository;
        private IUserManager _userManager;
        public RetagManager(
            IRetagRepository retagRepository,
            IUserManager userManager) : base(retagRepository)
        {
            _retagRepository = retagRepository;
            _userManager = userManager;
        }

        /// <summary>
        /// Deletes each id with its own SQL statement. The counter rises once per loop pass, so the
        /// result is true whenever the loop completes, including for an empty list; a repository
        /// exception propagates to the caller.
        /// </summary>
        public async Task<bool> Doom(List<Guid> RetagEntityList)
        {
            int check = 0;
            foreach (var id in RetagEntityList)
            {
                await _retagRepository.ExecuteAsync("DELETE FROM RetagEntity WHERE Id=?", id);
                ++check;
            }
            return check == RetagEntityList.Count;
        }

        public override async Task<IEnumerable<RetagEntity>> GetAll(bool withDeleted = false)
        {
            try
            {
                // Any failure here, such as a missing user, goes to the catch below and yields an
                // empty list instead of an exception.
                var user = await _userManager.GetUser();
                string current = user.Numero_Operateur;


                // Loads every row and filters in memory, so records of other operators on the same
                // device are not returned.
                IEnumerable<RetagEntity> retagEntityList = (await _retagRepository.GetAllAsync()).Where(mov => mov.OperatorNumber == current).ToList();

                foreach (var movementEntity in retagEntityList)
                {
                    // Rebuilds Boucle from the JSON written by InsertOrUpdate; records saved only
                    // through InsertOrUpdateAll keep whatever BoucleJson they already had.
                    movementEntity.Boucle = JsonConvert.DeserializeObject<List<RetagBoucle>>(movementEntity.BoucleJson);
                }

                return retagEntityList;
            }
            catch (Exception ex)
            {
                await DependencyResolver.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new List<RetagEntity>();
            }
        }

        public async Task<BaseSyncInput<RetagEntity, Guid>> GetData()
        { 
            List<RetagEntity> _toBeUploaded = new List<RetagEntity>();
            List<Guid> _toBeDeleted = new List<Guid>();

             // Goes through GetAll, so uploads are limited to the current operator and have their
             // Boucle list restored before ToXML runs.
             _toBeUploaded.AddRange((await GetAll()).Where(result => result.TransmitState == TransmitState.PENDING));

            // The purge list reads the repository directly and is not filtered by operator.
            // Example: a FAILED record created 13 months ago falls before the cutoff and is
            // listed, while one created 11 months ago is kept.
            _toBeDeleted.AddRange((await _retagRepository.GetAllAsync(true))
                .Where(result => result.TransmitState == TransmitState.FAILED && result.CreationDate < DateTime.Now.AddMonths(-12)).Select(result => result.Id));

            return new BaseSyncInput<RetagEntity, Guid>()
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };
        }

        public override Task<RetagEntity> Get(Guid id)
        {
            return GetOne(id);
        }

        public async Task<RetagEntity> GetOne(Guid id)
        {
            return await _retagRepository.GetByIdAsync(id);
        }

        /// <summary>
        /// Unlike InsertOrUpdate, this stamps the operator but neither serializes Boucle nor counts
        /// an operation. It returns true for any input, including an empty list, and fetches the
        /// user again for every entity.
        /// </summary>
        public override async Task<bool> InsertOrUpdateAll(IEnumerable<RetagEntity> entityList, TransmitState transmitState = TransmitState.PENDING)
        {
            foreach (var entity in entityList)
            {
                entity.OperatorNumber = (await _userManager.GetUser()).Numero_Operateur;
                
                await _retagRepository.InsertOrUpdateAsync(entity, transmitState);
             

            }
            

            return true;
        }

        public override async Task<bool> InsertOrUpdateAll(IEnumerable<RetagEntity> entityList)
        {
            return await InsertOrUpdateAll(entityList, TransmitState.PENDING);
        }

        public override Task<bool> InsertOrUpdate(RetagEntity entity)
        {
            return InsertOrUpdate(entity, TransmitState.PENDING);
        }

        /// <summary>
        /// Serializing Boucle before the save keeps BoucleJson in step with the list that GetAll
        /// deserializes. Each call also counts one operation for the user, and that includes the
        /// saves Push makes after sending.
        /// </summary>
        public override async Task<bool> InsertOrUpdate(RetagEntity entity, TransmitState state = TransmitState.PENDING)
        {           
                entity.OperatorNumber = (await _userManager.GetUser()).Numero_Operateur;
                entity.BoucleJson = JsonConvert.SerializeObject(entity.Boucle); 
                await _retagRepository.InsertOrUpdateAsync(entity, state);
            

            await _userManager.AddOperation();

            return true;
        }

        protected override Task<BaseSyncInput<RetagEntity, Guid>> GetData(string filter, object[] parameters)
        {
            return GetData();
        }

        public override Task<bool> Push(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
        {

            return Push();
        }

        public async Task<bool> Push()
        {
            try
            {
                bool success = true;
                // Records are sent one at a time. A null response or an empty object list returns
                // at once and leaves the later records PENDING for the next push.
                BaseSyncInput<RetagEntity, Guid> baseSyncInput = await GetData();

                foreach (RetagEntity movement in baseSyncInput.ToUpdate)
                {
                    string xml = movement.ToXML();
                    ResponseEntity<ResponseOperationIdEntity> Response = await ApiClient.Connect<ResponseEntity<ResponseOperationIdEntity>>("RetagEntity", null, Method.POST, xml);

                    // Nothing is saved for this record, so it stays PENDING and is picked up
                    // again.
                    if (Response == null)
                        return false;

                    // An unsuccessful response makes the overall result false, but the loop still
                    // goes on to the next record.
                    success &= Response.Success;





                    // Without an operation id the record is flagged RESPONSE_ERROR and saved as
                    // CONFIRMED, so it is not resent, and the push stops after alerting the user.
                    if (Response.ObjectList.Count == 0)
                    {
                        movement.NotificationStatus = NotificationStatus.RESPONSE_ERROR;
                        await InsertOrUpdate(movement, TransmitState.CONFIRMED);
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(message: $"{AppResources.AlertRetagErrorCommandBP}" + Response.Message);
                        success = false;
                        return success;

                    }
                    // le webservice retourne le nmber de notification : Response.ObjectList[0].Id
                    string OperationNumberId = Response.ObjectList[0].Id;
                    if (Response.Success && !string.IsNullOrWhiteSpace(OperationNumberId))
                    {

                        var me = await _userManager.GetUser();


                        // Example: an id of "42" parses, so the record becomes APPROUVED with
                        // NotificationId "42". An id such as "A42" does not parse, so the record
                        // is flagged RESPONSE_ERROR and tracked in analytics.
                        if (Int32.TryParse(OperationNumberId, out int operationNumber))
                        {

                            movement.NotificationStatus = NotificationStatus.APPROUVED;
                            movement.NotificationId = operationNumber.ToString();
                            movement.TransmitState = TransmitState.CONFIRMED;

                            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(message: string.Format(AppResources.AlertRetagCommandBPSend, movement.NotificationId));

                        }
                        else
                        {
                            movement.NotificationStatus = NotificationStatus.RESPONSE_ERROR;

                            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(message: $"👎 {AppResources.GenericError}");

                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(nameof(RetagEntity) + "Event", new Dictionary<string, string>
                            {
                                {"STATUS", $"Error with {movement.Id} from {me.Numero_Operateur}" },
                                {"USER", $"{me.Username}" }
                            }); 
                        }
                        // Purging runs inside the loop, once for each record that gets a
                        // successful response with an id. Repeating the deletes for ids already
                        // removed affects no rows.
                        await Doom(baseSyncInput.ToDelete);

                    }




                    // Every request that reaches here with a successful response is saved as
                    // CONFIRMED, whatever the parse result, so it leaves the pending list; an
                    // unsuccessful one is saved as FAILED.
                    success &= await InsertOrUpdate(movement, Response.Success ? TransmitState.CONFIRMED : TransmitState.FAILED);
                }


                return success;
            }
            catch (Exception ex)
            {
                await DependencyResolver.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        public async Task<bool> Check4Update(string operationId , Guid notificationId)
        {
            try
            {   
                // Builds a path of the form /operationId/notificationId for the status entity. The
                // method returns true once the call completes, whatever the size of the returned
                // list; a null response or any other exception is reported and gives false.
                var url = $"/{operationId}/{notificationId}";
                
                ResponseEntity<CeriseXmlStatusEntity> response = await ApiClient.Connect<ResponseEntity<CeriseXmlStatusEntity>>("CeriseXmlStatusEntity", url);
                    if (response.ObjectList.Count > 0)
                    {
                         return true;

                    }
               
                return true;

            }
            catch (Exception ex)
            {
                await DependencyResolver.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }
        public async Task<bool> IsThereAnyUnsent(string operatorNumber)
        {
            // Unlike GetAll, the operator number comes from the caller, and Boucle is not
            // deserialized because only existence matters.
            return (await _retagRepository.GetAllAsync()).Where(mov => mov.OperatorNumber == operatorNumber).Where(result => result.TransmitState == TransmitState.PENDING).Any();
        }

        public async Task<bool> Any(Expression<Func<RetagEntity, bool>> predicate)
        {
            return await _retagRepository.AnyAsync(predicate);
        }

        /// <summary>
        /// This lookup and the ones after it throw NotSupportedException on every call in this
        /// manager.
        /// </summary>
        public Task<List<Party>> GetParty(Guid notificationId)
        {
            throw new NotSupportedException();
        }

        public Task<List<Facility>> GetFacility(Guid notificationId)
        {
            throw new NotSupportedException();
        }

        public Task<List<Animal>> GetAnimal(Guid notificationId)
        {
            throw new NotSupportedException();
        }

        public Task<List<ComplementaryDataEntity>> GetComplementaryData(Guid id)
        {
            throw new NotSupportedException();
        }

        public Task<FavoriEntity> GetPreneur(string numero)
        {
            throw new NotSupportedException();
        }

        public Task GetMelrezaOutOfThisHerd(List<Animal> animalList)
        {
            throw new NotSupportedException();
        }
    }
}
