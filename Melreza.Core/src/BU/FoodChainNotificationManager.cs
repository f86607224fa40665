/*
 * Keeps food-chain notifications in local storage with their child rows (parties, facilities,
 * animals, complementary data, treatments, server messages and a Preneur favourite), links them by
 * NotificationId, and syncs them with the server. Reads load the notification row and then each
 * child list from its own repository, filtered in memory by the notification Id. Writes stamp the
 * current operator number, save the notification, then save every child list with NotificationId
 * set, and finally pass the animals to the melreza manager's UpdateSortie. Push takes the NotSent
 * notifications from GetData and posts each one as XML. It reads the reply's Message as an error
 * code, an operation number or an unknown error, then saves the notification again as Sent.
 * Progress goes into the shared LoadingInfo resolved from the container, and its IsLoading flag is
 * put back in a finally block.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Service.Xml;
using Melreza.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    /// <summary>
    /// The base sync manager gets the notification repository. The other repositories and managers
    /// hold the child rows and related records that are loaded and saved together with each
    /// notification.
    /// </summary>
    public class FoodChainNotificationManager : BaseSyncManager<FoodChainNotification, Guid>, Interface.IFoodChainNotificationManager
    {
        private IFoodChainNotificationRepository _foodChainNotificationRepository;
        private IPartyRepository _partyRepository;
        private IFacilityRepository _facilityRepository;
        private IAnimalRepository _animalRepository;
        private IMessageSanitraceRepository _messageSanitraceRepository;
        /// <summary>
        /// Used to read the "CurrentUser" record, whose Numero_Operateur scopes reads and stamps
        /// writes, and to count operations after each save.
        /// </summary>
        private SyneRex.CoreShared.Managers.IUserManager _userManager;
        /// <summary>
        /// Receives the notification's animals through UpdateSortie, with either the notification
        /// Id or Guid.Empty.
        /// </summary>
        private IMelrezaManager _melrezaManager;
        private IComplementaryDataRepository _complementaryDataRepository;
        private ITreatmentManager _treatmentManager;
        private ITreatmentRepository _treatmentRepository;
        private IFavoriManager _favoriManager;
        /// <summary>
        /// Looked up by the notification's REF_NBR when that value is not the
        /// "GetSanitraceIdFromLocalDb" marker.
        /// </summary>
        private ICeriseXmlStatusRepository _ceriseXmlStatusRepository;

        public FoodChainNotificationManager(IFoodChainNotificationRepository FoodChainNotificationRepository,
                                            IPartyRepository partyRepository,
                                            IFacilityRepository facilityRepository,
                                            IAnimalRepository animalRepository,
                                            IMessageSanitraceRepository messageSanitraceRepository,
                                            SyneRex.CoreShared.Managers.IUserManager userManager,
                                            IMelrezaManager melrezaManager,
                                            IComplementaryDataRepository complementaryDataRepository,
                                            ITreatmentManager treatmentManager,
                                            ITreatmentRepository treatmentRepository,
                                            IFavoriManager favoriManager,
                                            ICeriseXmlStatusRepository ceriseXmlStatusRepository) : base(FoodChainNotificationRepository)
        {
            _foodChainNotificationRepository = FoodChainNotificationRepository;
            _partyRepository = partyRepository;
            _facilityRepository = facilityRepository;
            _animalRepository = animalRepository;
            _messageSanitraceRepository = messageSanitraceRepository;
            _userManager = userManager;
            _melrezaManager = melrezaManager;
            _complementaryDataRepository = complementaryDataRepository;
            _treatmentManager = treatmentManager;
            _treatmentRepository = treatmentRepository;
            _favoriManager = favoriManager;
            _ceriseXmlStatusRepository = ceriseXmlStatusRepository;
        }

        public override async Task<bool> Delete(FoodChainNotification entity)
        {
            // The first step passes the animals with Guid.Empty to UpdateSortie, the same value
            // used for notifications in error. Only parties, facilities and the notification row
            // are deleted after that. Animal, treatment, complementary-data and message rows stay
            // in storage.
            var result = await _melrezaManager.UpdateSortie(entity.AnimalList, Guid.Empty);
            foreach (Party party in entity.PartyList)
            {
                // Each result is ANDed in, so a single false makes the method return false, but
                // the remaining deletes still run. PartyList and FacilityList must not be null, or
                // the foreach throws.
                result &= await _partyRepository.DeleteAsync(party);
            }
            foreach (Facility facility in entity.FacilityList)
            {
                result &= await _facilityRepository.DeleteAsync(facility);
            }
            result &= await _foodChainNotificationRepository.DeleteAsync(entity);
            return result;
        }

        public async Task<bool> Download()
        {
            try
            {
                // A GET on the "FoodChainNotification" endpoint with no query. A null response
                // throws when ObjectList is read, and the catch block then returns false.
                ResponseEntity<MovementArchiveEntity> response = await ApiClient.Connect<ResponseEntity<MovementArchiveEntity>>("FoodChainNotification", null, Method.GET, null, null);
                List<FoodChainNotification> listNotifToInsert = new List<FoodChainNotification>();
                List<MessageSanitrace> listMessageToInsert = new List<MessageSanitrace>();
                foreach (var archive in response.ObjectList)
                {
                    // Each archive carries the serialized notification and its messages. The
                    // messages are attached to the notification so InsertOrUpdateAsync stores them
                    // with it.
                    var notification = archive.UnSerializeFoodChainNotification();
                    notification.MessageList = archive.UnSerializeMessage();
                    listNotifToInsert.Add(notification);
                }

                // Stored as Sent, so GetData does not select these downloaded notifications for
                // upload.
                return await InsertOrUpdateAsync(listNotifToInsert, TransmitState.Sent);
            }
            catch (Exception ex)
            {
                // Any failure in fetching, deserializing or saving is reported to App Center, and
                // false is returned without rethrowing.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        public async Task<int> ExecuteAsync(string query, Object[] param)
        {
            // The raw query and its parameters go straight to the repository, and its int result
            // is returned as it is.
            return await _foodChainNotificationRepository.ExecuteAsync(query, param);
        }

        public async Task<List<FoodChainNotification>> GetAll()
        {
            try
            {
                // Notifications of other operators stay in storage but are filtered out here.
                // GetData and GetAll overloads inherit this scoping.
                var user = await _userManager.GetUser("CurrentUser");
                string current = user.Numero_Operateur;

                List<FoodChainNotification> listNotification = (await _foodChainNotificationRepository.GetAllAsync(false)).Where(mov => mov.OperateurNumber == current).ToList();

                foreach (var notif in listNotification)
                {
                    notif.PartyList = await GetParty(notif.Id);
                    notif.FacilityList = await GetFacility(notif.Id);
                    notif.AnimalList = await GetAnimal(notif.Id);
                    // The Preneur is the favourite whose number is the CDE of the party with
                    // NPTP_CDE "DLR". A notification with no such party throws here, and the catch
                    // then returns an empty list for every notification, not just that one.
                    notif.Preneur = await GetPreneur(notif.PartyList.FirstOrDefault(p => p.NPTP_CDE == "DLR").CDE);
                    notif.ComplementaryDataList = await GetComplementaryData(notif.Id);
                    notif.TreatmentList = await GetTreatment(notif.Id);
                    // The cerise status is loaded only when REF_NBR is not the literal
                    // "GetSanitraceIdFromLocalDb". Otherwise CeriseXmlStatus is left unset.
                    if (notif.REF_NBR != "GetSanitraceIdFromLocalDb")
                    {
                        notif.CeriseXmlStatus = await _ceriseXmlStatusRepository.GetByIdAsync(notif.REF_NBR);
                    }

                    var messages = await GetMessage(notif.Id);
                    // Callers always get a list in MessageList, never null.
                    if (messages == null)
                    {
                        notif.MessageList = new List<MessageSanitrace>();
                    }
                    else
                    {
                        notif.MessageList = messages;
                    }
                }
                return listNotification;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                // On any failure the caller cannot tell an error from having no notifications,
                // because both give an empty list.
                return new List<FoodChainNotification>();
            }

        }

        /// <summary>
        /// Loads every row through GetAllAsync(false) and filters by NotificationId in memory. The
        /// party, facility, animal and complementary-data getters work the same way, so each call
        /// reads the whole table.
        /// </summary>
        public async Task<List<MessageSanitrace>> GetMessage(Guid notificationId)
        {
            return (await _messageSanitraceRepository.GetAllAsync(false))
                .Where(p => p.NotificationId == notificationId).ToList();
        }

        public async Task<List<Party>> GetParty(Guid notificationId)
        {
            return (await _partyRepository.GetAllAsync(false))
                .Where(p => p.NotificationId == notificationId).ToList();
        }

        public async Task<List<Facility>> GetFacility(Guid notificationId)
        {
            return (await _facilityRepository.GetAllAsync(false))
                .Where(f => f.NotificationId == notificationId).ToList();
        }

        public async Task<List<Animal>> GetAnimal(Guid notificationId)
        {
            return (await _animalRepository.GetAllAsync(false))
                .Where(f => f.NotificationId == notificationId).ToList();
        }

        public async Task<List<Treatment>> GetTreatment(Guid notificationId)
        {
            // Treatments come from the treatment manager rather than the repository, so the
            // manager's own loading rules apply.
            return await _treatmentManager.GetByNotificationId(notificationId);
        }

        public async Task<FavoriEntity> GetPreneur(string numero)
        {
            // The number is the DLR party's CDE, as chosen in GetAll and GetOne.
            return await _favoriManager.GetOne(numero);
        }

        /// <summary>
        /// withDeleted is ignored. The result is always the current operator's notifications with
        /// their children.
        /// </summary>
        public override async Task<IEnumerable<FoodChainNotification>> GetAll(bool withDeleted = false)
        {
            return await GetAll();
        }

        public override Task<FoodChainNotification> Get(Guid id)
        {
            // Returns the fully loaded notification, not just the stored row.
            return GetOne(id);
        }

        public async Task<IEnumerable<FoodChainNotification>> GetAllWithChildren()
        {
            return await GetAll();
        }

        /// <summary>
        /// Unlike GetAll, there is no operator filter and no try/catch, so a missing DLR party or a
        /// failed load reaches the caller. ComplementaryDataList is not loaded here.
        /// </summary>
        public async Task<FoodChainNotification> GetOne(Guid id)
        {
            FoodChainNotification notification = await _foodChainNotificationRepository.GetByIdAsync(id);
            notification.PartyList = await GetParty(id);
            notification.FacilityList = await GetFacility(id);
            notification.AnimalList = await GetAnimal(id);
            notification.MessageList = await GetMessage(id);
            notification.TreatmentList = await GetTreatment(id);
            notification.Preneur = await GetPreneur(notification.PartyList.FirstOrDefault(p => p.NPTP_CDE == "DLR").CDE);
            if (notification.REF_NBR != "GetSanitraceIdFromLocalDb")
            {
                notification.CeriseXmlStatus = await _ceriseXmlStatusRepository.GetByIdAsync(notification.REF_NBR);
            }

            return notification;
        }

        public override Task<bool> InsertOrUpdateAll(IEnumerable<FoodChainNotification> entity)
        {
            // Both InsertOrUpdateAll overloads and both InsertOrUpdate overloads route to
            // InsertOrUpdateAsync. NotSent is the default state, which marks the rows for the next
            // Push.
            return InsertOrUpdateAsync(entity, TransmitState.NotSent);
        }

        public override Task<bool> InsertOrUpdateAll(IEnumerable<FoodChainNotification> entity, TransmitState transmitState)
        {
            return InsertOrUpdateAsync(entity, transmitState);
        }

        /// <summary>
        /// Entities are saved one after another. The single-entity save returns true or throws, so
        /// an exception stops the loop, and the earlier entities stay saved.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(IEnumerable<FoodChainNotification> entityList, TransmitState state = TransmitState.NotSent)
        {
            var success = true;
            foreach (var entity in entityList)
            {
                success &= await InsertOrUpdateAsync(entity, state);
            }
            return success;
        }

        public override Task<bool> InsertOrUpdate(FoodChainNotification entity)
        {
            return InsertOrUpdateAsync(entity, TransmitState.NotSent);
        }

        public override Task<bool> InsertOrUpdate(FoodChainNotification entity, TransmitState transmitState)
        {
            return InsertOrUpdateAsync(entity, transmitState);
        }

        public async Task<bool> InsertOrUpdateAsync(FoodChainNotification entity, TransmitState state = TransmitState.NotSent)
        {
            UserEntity user = await _userManager.GetUser("CurrentUser");
            // Every save re-stamps the notification with the current operator. This includes
            // notifications received by Download, which then appear in that operator's GetAll.
            entity.OperateurNumber = user.Numero_Operateur;
            // Only the notification row gets the given state. Children are saved without it,
            // except animals and the Preneur, which are always saved as Sent.
            await _foodChainNotificationRepository.InsertOrUpdateAsync(entity, state);
            // Select is deferred, so NotificationId is set on each facility while the repository
            // enumerates the sequence. The same holds for parties, complementary data and
            // treatments. A null child list makes Select throw ArgumentNullException.
            await _facilityRepository.InsertOrUpdateAll(entity.FacilityList.Select(f =>
            {
                f.NotificationId = entity.Id; return f;
            }));
            var partyListToInsert = entity.PartyList.Select(p =>
            {
                p.NotificationId = entity.Id;
                return p;
            });
            await _partyRepository.InsertOrUpdateAll(partyListToInsert);
            var animalListToInsert = entity.AnimalList
                .Select(a =>
                {
                    a.NotificationId = entity.Id;
                    return a;
                });
            // Animals are saved one at a time, each with TransmitState.Sent, whatever state was
            // passed in.
            foreach (var animal in animalListToInsert)
            {
                await _animalRepository.InsertOrUpdateAsync(animal, TransmitState.Sent);
            }
            await _complementaryDataRepository.InsertOrUpdateAll(entity.ComplementaryDataList.Select(a =>
            {
            a.NotificationId = entity.Id;
            return a;
            }));
            await _treatmentManager.InsertOrUpdateAll(entity.TreatmentList.Select(a =>
            {
                a.NotificationId = entity.Id;
                return a;
            }));

            await _favoriManager.InsertOrUpdate(entity.Preneur, TransmitState.Sent);
            // Messages get no NotificationId here. They are saved with whatever Id they already
            // carry.
            await _messageSanitraceRepository.InsertOrUpdateAll(entity.MessageList);
            // Example: a notification saved with status Sent passes its own Id to UpdateSortie,
            // while one with status Error passes Guid.Empty.
            if (entity.NotificationStatus != NotificationStatus.Error)
                await _melrezaManager.UpdateSortie(entity.AnimalList, entity.Id);
            else
                await _melrezaManager.UpdateSortie(entity.AnimalList, Guid.Empty);
            await _userManager.AddOperation();
            // Returns true on every completed save. Failures show up only as exceptions.
            return true;
        }

        /// <summary>
        /// For each animal, loads the melreza record with the animal's REF_NBR, sets Sortie to the
        /// given id, and saves that record.
        /// </summary>
        private async Task AssignSortieToMelreza(Guid id, List<Animal> animalList)
        {
            foreach (var animal in animalList)
            {
                var melreza = await _melrezaManager.Get(animal.REF_NBR);
                melreza.Sortie = id;
                await _melrezaManager.InsertOrUpdate(melreza);
            }
        }

        public override Task<bool> Push(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
        {
            // All arguments are ignored. The endpoint and data always come from this class.
            return Push();
        }

        public async Task<bool> Push()
        {

            var endPoint = nameof(FoodChainNotification) ?? "";
            // Remembers whether an outer operation was already loading. In that case the outer
            // Process label is left as it is, and the finally block restores IsLoading to this
            // earlier value.
            bool weWillKeepOnLoading = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;
            AppContainer.Container.Resolve<LoadingInfo>().IsLoading = true;
            // Percent counts processed notifications from 0 up to Total, not a percentage.
            // Example: with 3 notifications it goes to 1, 2 and then 3.
            AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
            if (!weWillKeepOnLoading)
            {
                AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.MenuSortie.ToLower();
            }


            try
            {
                var success = true;
                // Only NotSent notifications of the current operator are posted. ToDelete is not
                // used here.
                var data = await GetData();

                var notificationToUpdate = data.ToUpdate;

                success = true;

                AppContainer.Container.Resolve<LoadingInfo>().Total = notificationToUpdate.Count;

                foreach (var movement in notificationToUpdate)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent += 1;
                    foreach (var item in movement.AnimalList)
                    {
                        // The source facility is the one with NFTP_CDE "SRC". If it is missing,
                        // FirstOrDefault returns null, reading SNUN_CDE throws, and the catch
                        // returns false for the whole push.
                        await _melrezaManager.CheckPassportVersionAtThisTime(item, movement.FacilityList.FirstOrDefault(t => t.NFTP_CDE == "SRC").SNUN_CDE, movement.OCR_DTE);
                    }
                    // EXT_REF_NBR is set to the local Id before serializing, so the posted XML
                    // carries it.
                    movement.EXT_REF_NBR = movement.Id.ToString();
                    // Each notification is wrapped alone in the ToUpdate list of a BaseSyncInput
                    // and sent in its own request.
                    var xml = new BaseSyncInput<FoodChainNotification, Guid>() { ToUpdate = new List<FoodChainNotification>() { movement } }.ToXML();
                    var response = await ApiClient.Connect<ResponseEntity<MessageSanitrace>>(endPoint, null, Method.POST, xml, null);
                    if (response == null)
                    {
                        // A null response stops the loop at once. Earlier notifications keep their
                        // saved results, and later ones remain NotSent for the next push.
                        return false;
                    }
                    success &= response.Success;
                    // The notification is saved again only when the call succeeded and Message is
                    // not blank. Otherwise it stays NotSent and is retried by the next Push.
                    if (response.Success && !string.IsNullOrWhiteSpace(response.Message))
                    {
                        var me = await _userManager.GetUser("CurrentUser");
                        var errorDictValue = "";
                        // The code dictionary is checked first, so a Message that is both a known
                        // code and an integer is treated as an error.
                        if (Melreza.Core.Common.Constant.Constant.CodeError().TryGetValue(response.Message, out errorDictValue))
                        {
                            movement.NotificationStatus = NotificationStatus.Error;

                            var description = "";
                            // The server description comes from the first returned object, if
                            // there is one, and is appended under the dictionary text.
                            if (response.ObjectList.Count() > 0)
                            {
                                description = response.ObjectList[0].Description;
                            }

                            MessageSanitrace ms = new MessageSanitrace()
                            {
                                NotificationId = movement.Id,
                                Code = response.Message,
                                Description = errorDictValue + "\n" + description
                            };

                            // The message row is saved on its own with NotificationId set, rather
                            // than added to the notification's MessageList.
                            await _messageSanitraceRepository.InsertOrUpdateAsync(ms, TransmitState.NotSent);
                            await _melrezaManager.UpdateSortie(movement.AnimalList, Guid.Empty);

                            // The awaited alert holds the loop until its task completes, before
                            // analytics are sent and the next notification is processed.
                            await UserDialogs.Instance.AlertAsync("👎 " + errorDictValue + "\n" + description);
                            Analytics.TrackEvent("FoodChainNotificationEvent", new Dictionary<string, string> { { "STATUS", "Error with " + movement.Id + " from " + me.Numero_Operateur }, { "USER", me.Username } });
                        }
                        else if (int.TryParse(response.Message, out int result))
                        {
                            movement.NotificationStatus = NotificationStatus.Sent;
                            // The reference is written back from the parsed int. Example: a
                            // Message of "00123" is stored as REF_NBR "123".
                            movement.REF_NBR = result.ToString();
                            Analytics.TrackEvent("FoodChainNotificationEvent", new Dictionary<string, string> { { "STATUS", "Sent without any error" }, { "USER", me.Username } });

                            var config = new ToastConfig(AppResources.AlertNotificationEnvoyeOk + " \n" + AppResources.LabelNumeroOperation + ": " + movement.REF_NBR)
                            {
                                Position = ToastPosition.Bottom,
                                Duration = TimeSpan.FromSeconds(4)
                            };
                            // The toast is not awaited, so the loop goes on to the next
                            // notification at once.
                            UserDialogs.Instance.Toast(config);
                        }
                        else
                        {
                            movement.NotificationStatus = NotificationStatus.Error;
                            await _melrezaManager.UpdateSortie(movement.AnimalList, Guid.Empty);
                            await UserDialogs.Instance.AlertAsync("👎 " + AppResources.GenericError);
                            Analytics.TrackEvent("FoodChainNotificationEvent", new Dictionary<string, string> { { "STATUS", "Error with " + movement.Id + " from " + me.Numero_Operateur }, { "USER", me.Username } });
                        }
                        // Saving as Sent keeps the notification out of later pushes. The save also
                        // runs UpdateSortie again, with the Id for a Sent status or Guid.Empty for
                        // an Error status.
                        success &= await InsertOrUpdateAsync(movement, TransmitState.Sent);
                    }

                }
                return success;

            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                // Any exception, including ones from the re-save or the dialogs, ends the push
                // with false.
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return on a null response.
                AppContainer.Container.Resolve<LoadingInfo>().IsLoading = weWillKeepOnLoading;
            }
        }

        /// <summary>
        /// Unlike Push, this always overwrites the Process label and skips the passport check. It
        /// posts the notification's own XML to the endpoint followed by "/" and the Id, and expects
        /// the reply's Message to contain a serialized ResponseEntity of messages.
        /// </summary>
        public async Task<bool> PushOldWay()
        {
            var endPoint = nameof(FoodChainNotification);
            bool weWillKeepOnLoading = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;
            AppContainer.Container.Resolve<LoadingInfo>().IsLoading = true;
            AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
            AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.MenuSortie.ToLower();


            try
            {
                var success = true;
                var data = await GetData();

                var notificationToUpdate = data.ToUpdate;

                success = true;

                AppContainer.Container.Resolve<LoadingInfo>().Total = notificationToUpdate.Count;

                foreach (var movement in notificationToUpdate)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent += 1;
                    movement.EXT_REF_NBR = movement.Id.ToString();
                    var xml = movement.ToXML();
                    var responseLine = await ApiClient.Connect<BaseSyncOuput>(endPoint, "/" + movement.Id.ToString(), Method.POST, xml, null);
                    if (responseLine == null)
                    {
                        return false;
                    }
                    success &= responseLine.Success;
                    if (responseLine.Success && !string.IsNullOrWhiteSpace(responseLine.Message))
                    {
                        // Parses the inner XML, whose root element is "ResponseEntity", into the
                        // list of server messages.
                        var message = XmlParser<ResponseEntity<MessageSanitrace>>.XmlToObject(responseLine.Message, "ResponseEntity");
                        // Every returned message is stored under this notification, whether the
                        // outcome is success or error.
                        await _messageSanitraceRepository.InsertOrUpdateAll(message.ObjectList.Select(ent => { ent.NotificationId = movement.Id; return ent; }));

                        // No returned messages means success, and the inner Message becomes
                        // REF_NBR. Otherwise the count of returned messages is shown as the number
                        // of errors.
                        if (message.ObjectList.Any() == false)
                        {
                            movement.NotificationStatus = NotificationStatus.Sent;
                            movement.REF_NBR = message.Message;
                            var me = await _userManager.GetUser("CurrentUser");
                            Analytics.TrackEvent("FoodChainNotificationEvent", new Dictionary<string, string> { { "STATUS", "Sent without any error" }, { "USER", me.Username } });

                            var config = new ToastConfig(AppResources.AlertNotificationEnvoyeOk + " \n" + AppResources.LabelNumeroOperation + ": " + movement.REF_NBR)
                            {
                                Position = ToastPosition.Bottom,
                                Duration = TimeSpan.FromSeconds(4)
                            };
                            UserDialogs.Instance.Toast(config);
                        }
                        else
                        {
                            movement.NotificationStatus = NotificationStatus.Error;
                            await _melrezaManager.UpdateSortie(movement.AnimalList, Guid.Empty);
                            await UserDialogs.Instance.AlertAsync("👎 " + message.ObjectList.Count.ToString() + " " + AppResources.GenericError);
                            var me = await _userManager.GetUser("CurrentUser");
                            Analytics.TrackEvent("FoodChainNotificationEvent", new Dictionary<string, string> { { "STATUS", $"{message.ObjectList.Count} error(s)" }, { "USER", me.Username } });
                        }
                        // Both outcomes are saved as Sent, as in Push.
                        success &= await InsertOrUpdateAsync(movement, TransmitState.Sent);
                    }

                }
                return success;

            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
            finally
            {
                AppContainer.Container.Resolve<LoadingInfo>().IsLoading = weWillKeepOnLoading;
            }
        }

        public async Task GetMelrezaOutOfThisHerd(List<Animal> animalList)
        {
            foreach (var animal in animalList)
            {
            }
        }

        protected override Task<BaseSyncInput<FoodChainNotification, Guid>> GetData(string filter = null, object[] parameters = null)
        {
            // The filter and parameters are ignored.
            return GetData();
        }

        public async Task<BaseSyncInput<FoodChainNotification, Guid>> GetData()
        {
            var _toBeUploaded = new List<FoodChainNotification>();
            var _toBeDeleted = new List<Guid>();
            // The upload list reuses GetAll, so it holds only the current operator's notifications
            // with children loaded. It is empty whenever GetAll hits an error.
            _toBeUploaded.AddRange((await GetAll()).Where(result => result.TransmitState == TransmitState.NotSent));
            // The delete list reads with GetAllAsync(true) and applies no operator filter, keeping
            // the Ids of rows in state Deleted.
            _toBeDeleted.AddRange((await _foodChainNotificationRepository.GetAllAsync(true)).Where(result => result.TransmitState == TransmitState.Deleted).Select(result => result.Id));
            BaseSyncInput<FoodChainNotification, Guid> data = new BaseSyncInput<FoodChainNotification, Guid>()
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };
            return data;
        }

        public async Task<List<FoodChainNotification>> GetAllWhichAreTransportedByMe()
        {
            var result = new List<FoodChainNotification>();
            return result;
        }

        public async Task<List<FoodChainNotification>> GetAllAbattoir()
        {
            // Returns the same list as GetAll with no extra filtering. GetAllNegociant does the
            // same.
            var result = await GetAll();
            return result;
        }

        public async Task<List<FoodChainNotification>> GetAllNegociant()
        {
            var result = await GetAll();
            return result;
        }

        /// <summary>
        /// Moves each treated animal into its own notification. Example: animals A, B and C, with
        /// treatment T covering A and B, give [clone with A, clone with B, original with C only].
        /// Each clone carries copies of T, and the original has no treatments.
        /// </summary>
        public async Task<List<FoodChainNotification>> SortItAllOut(FoodChainNotification notification)
        {
            try
            {
                List<FoodChainNotification> notificationList = new List<FoodChainNotification>();
                List<Animal> animalWithTreatment = new List<Animal>();
                // Iterates over a copy, because the original list is changed later by RemoveAll.
                foreach (Animal item in notification.AnimalList.ToList())
                {
                    // An animal counts as treated when a treatment's AnimalList contains it under
                    // Animal's own equality. The later removal matches by REF_NBR instead.
                    var allTreatmentOfThisAnimalList = notification.TreatmentList.Where(tr => tr.AnimalList.Contains(item)).ToList();
                    if (allTreatmentOfThisAnimalList.Count > 0)
                    {
                        FoodChainNotification newNotification = (FoodChainNotification)notification.Clone();
                        animalWithTreatment.Add(item);
                        newNotification.AnimalList.Add(item);
                        // Each split notification gets its own copies of the treatments, with new
                        // Ids, so a treatment shared by several animals is stored once per copy and
                        // does not overwrite the rows of the original or of another copy.
                        newNotification.TreatmentList = allTreatmentOfThisAnimalList.Select(p => p.Clone()).ToList();
                        // Each clone takes the original's Preneur.
                        newNotification.Preneur = notification.Preneur;
                        notificationList.Add(newNotification);
                    }
                }

                // Treated animals are removed from the original by REF_NBR.
                notification.AnimalList.RemoveAll(an => animalWithTreatment.Exists(a => an.REF_NBR == a.REF_NBR));

                notification.TreatmentList.Clear();
                // If every animal was treated, the original is dropped and only the clones are
                // returned.
                if (notification.AnimalList.Count > 0)
                {
                    notificationList.Add(notification);
                }

                return notificationList;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                // On failure the caller gets just the input notification, which may already have
                // been partly changed by the steps above.
                List<FoodChainNotification> original = new List<FoodChainNotification>();
                original.Add(notification);
                return original;
            }
        }

        public async Task<List<ComplementaryDataEntity>> GetComplementaryData(Guid id)
        {
            // Same load-all-then-filter pattern as the other child getters.
            return (await _complementaryDataRepository.GetAllAsync(false))
                .Where(p => p.NotificationId == id).ToList();
        }

        public async Task<bool> Check4Update(string operationId, Guid notificationId)
        {
            try
            {
                // Example: operationId "42" and a notification Id give the query "/42/" followed
                // by the Guid, sent to the "CeriseXmlStatusEntity" endpoint.
                var queryFormat = "/{0}/{1}";
                var query = string.Format(queryFormat, operationId, notificationId);
                var response = await ApiClient.Connect<ResponseEntity<CeriseXmlStatusEntity>>("CeriseXmlStatusEntity", query, Method.GET);
                if (response.ObjectList.Any())
                {
                    var status = response.ObjectList[0];

                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                // False is returned only when the call or reading the response throws, for example
                // on a null response.
                return false;
            }
        }

        /// <summary>
        /// Takes the operator number as an argument instead of reading the current user, so any
        /// operator can be checked.
        /// </summary>
        public async Task<bool> IsThereAnyUnsent(string operatorNumber)
        {
            return (await _foodChainNotificationRepository.GetAllAsync(false))
                .Where(mov => mov.OperateurNumber == operatorNumber)
                .Where(result => result.TransmitState == TransmitState.NotSent).Any();
        }

        public async Task<bool> Any(Expression<Func<FoodChainNotification, bool>> predicate)
        {
            // The predicate goes to the repository as is, with no operator filter.
            return await _foodChainNotificationRepository.AnyAsync(predicate);
        }
    }
}
