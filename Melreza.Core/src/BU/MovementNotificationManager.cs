/*
 * Keeps movement notifications in the local store together with their child records (parties,
 * facilities, animals, messages, complementary data, the DLR favourite and a CeriseXmlStatus) and
 * exchanges them with the remote API. Saving writes the parent first, then stamps each child's
 * NotificationId with the parent Id and saves the children, then updates the animals' Sortie link
 * through _melrezaManager. Reading goes the other way: it loads the parents for the current
 * operator and reattaches the children by NotificationId. Download pulls server records and saves
 * them as DoNotSent, while Push and PushOldWay take the ToBeSent records from GetData, post each
 * one as XML, turn the reply into a NotificationStatus and REF_NBR, and save the result back as
 * DoNotSent so GetData no longer selects it. Progress goes through the shared LoadingInfo resolved
 * from AppContainer, and several methods post exceptions to the AppCenter event handler and return
 * false or an empty list.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Constant;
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
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Entities are keyed by Guid, and the base class receives the same notification repository
    /// that this class also keeps in _movementNotificationRepository.
    /// </summary>
    public class MovementNotificationManager : BaseSyncManager<MovementNotification, Guid>,
        IMovementNotificationManager,
        ISanitraceNotificationManager<MovementNotification>
    {
        /// <summary>
        /// Collaborators are assigned once in the constructor. The child repositories are searched
        /// by NotificationId rather than by their own keys.
        /// </summary>
        private IMovementNotificationRepository _movementNotificationRepository;
        private IPartyRepository _partyRepository;
        private IFacilityRepository _facilityRepository;
        private IAnimalRepository _animalRepository;
        private IMessageSanitraceRepository _messageSanitraceRepository;
        private IUserManager _userManager;
        private IMelrezaManager _melrezaManager;
        private IComplementaryDataRepository _complementaryDataRepository;
        private IFavoriManager _favoriManager;
        private ICeriseXmlStatusRepository _ceriseXmlStatusRepository;

        public MovementNotificationManager(IMovementNotificationRepository movementNotificationRepository,
            IPartyRepository partyRepository, IFacilityRepository facilityRepository,
            IAnimalRepository animalRepository, IMessageSanitraceRepository messageSanitraceRepository,
            IUserManager userManager, IMelrezaManager melrezaRepository,
            IComplementaryDataRepository complementaryDataRepository,
            IFavoriManager favoriManager, ICeriseXmlStatusRepository ceriseXmlStatusRepository) : base(
            movementNotificationRepository)
        {
            _movementNotificationRepository = movementNotificationRepository;
            _partyRepository = partyRepository;
            _facilityRepository = facilityRepository;
            _animalRepository = animalRepository;
            _messageSanitraceRepository = messageSanitraceRepository;
            _userManager = userManager;
            // The constructor parameter named melrezaRepository is an IMelrezaManager and is
            // stored as the manager used for the Sortie updates.
            _melrezaManager = melrezaRepository;
            _complementaryDataRepository = complementaryDataRepository;
            _favoriManager = favoriManager;
            _ceriseXmlStatusRepository = ceriseXmlStatusRepository;
        }

        /// <summary>
        /// Depends on the entity's child lists being filled, as GetOne and GetAll do. With empty
        /// lists, only the Sortie reset and the notification row itself are processed.
        /// </summary>
        public override async Task<bool> Delete(MovementNotification entity)
        {
            // The animals are not deleted here. They are passed to UpdateSortie with Guid.Empty,
            // the same value InsertOrUpdateAsync uses for notifications in Error.
            var responseDelete = await _melrezaManager.UpdateSortie(entity.AnimalList, Guid.Empty);
            foreach (var party in entity.PartyList)
            {
                // Results are combined with &=, so one failed delete makes the method return false
                // but does not stop the remaining deletes.
                responseDelete &= await _partyRepository.DeleteAsync(party);
            }

            foreach (var facility in entity.FacilityList)
            {
                responseDelete &= await _facilityRepository.DeleteAsync(facility);
            }

            // The parent row is removed last, after its parties and facilities.
            responseDelete &= await _movementNotificationRepository.DeleteAsync(entity);
            return responseDelete;
        }

        public async Task<bool> Download()
        {
            try
            {
                // Each archive entity carries XML that is unpacked twice: once into the
                // notification and once into its message list.
                var result =
                    await ApiClient.Connect<ResponseEntity<MovementArchiveEntity>>("MovementNotification");
                var notificationList = new List<MovementNotification>();
                var messageList = new List<MessageSanitrace>();
                foreach (var movement in result.ObjectList)
                {
                    var mov = movement.UnSerializeXmlMovementNotification();
                    mov.MessageList = movement.UnSerializeMessage();
                    notificationList.Add(mov);
                }

                // Saved as DoNotSent so that server copies are not picked up by GetData and posted
                // back on the next Push. Each record is also stamped with the current user's
                // operator number.
                return await this.InsertOrUpdateAsync(notificationList, TransmitState.DoNotSent);
            }
            catch (Exception ex)
            {
                // Any failure, including one while unpacking a single record, discards the whole
                // batch before anything is saved and returns false.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        public override async Task<IEnumerable<MovementNotification>> GetAll(bool withDeleted = false)
        {
            try
            {
                // Only notifications whose OperateurNumber matches the logged-in user's
                // Numero_Operateur are returned, which is the number InsertOrUpdateAsync stamps
                // when saving.
                var e = await _userManager.GetUser();
                var current = e.Numero_Operateur;
                var listNotification =
                    (await _movementNotificationRepository
                        .GetAllAsync(false)).Where(mov=>mov.OperateurNumber == current).ToList();
                foreach (var notif in listNotification)
                {
                    // Each Get* helper reads its whole child table and filters it in memory, so
                    // loading grows with the number of notifications times the number of child
                    // rows.
                    notif.PartyList = await this.GetParty(notif.Id);
                    notif.FacilityList = await this.GetFacility(notif.Id);
                    notif.AnimalList = await this.GetAnimal(notif.Id);
                    // Preneur comes from the party with NPTP_CDE "DLR" and stays unset without one.
                    var dlrParty = notif.PartyList.FirstOrDefault(p => p.NPTP_CDE == "DLR");
                    if (dlrParty != null)
                    {
                        notif.Preneur = await this.GetPreneur(dlrParty.CDE);
                    }
                    notif.ComplementaryDataList = await this.GetComplementaryData(notif.Id);
                    // CeriseXmlStatus is looked up by REF_NBR unless REF_NBR equals the literal
                    // "GetSanitraceIdFromLocalDb". In that case the property is left as it was
                    // loaded.
                    if (notif.REF_NBR != "GetSanitraceIdFromLocalDb")
                    {
                        notif.CeriseXmlStatus =
                            await _ceriseXmlStatusRepository.GetByIdAsync(notif.REF_NBR);
                    }

                    var listMessageSanitrace =
                        await this.GetMessage(notif.Id);
                    // Guarantees callers a non-null MessageList; a null result is replaced by an
                    // empty list.
                    if (listMessageSanitrace == null)
                    {
                        notif.MessageList = new List<MessageSanitrace>();
                    }
                    else
                    {
                        notif.MessageList = listMessageSanitrace;
                    }
                }

                return listNotification;
            }
            catch (Exception ex)
            {
                // Callers such as GetData and the GetAll* filters then see no notifications
                // instead of an exception. A failure on one notification discards the whole list.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new List<MovementNotification>();
            }
        }

        /// <summary>
        /// Resolves the favourite entry by its number through the favourite manager. GetAll and
        /// GetOne pass the CDE of the DLR party.
        /// </summary>
        public async Task<FavoriEntity> GetPreneur(string numero)
        {
            return await _favoriManager.GetOne(numero);
        }

        /// <summary>
        /// Rows are matched on NotificationId, and no match gives an empty list. The same pattern
        /// is used by GetMessage, GetParty, GetFacility and GetAnimal below.
        /// </summary>
        public async Task<List<ComplementaryDataEntity>> GetComplementaryData(Guid id)
        {
            return (await _complementaryDataRepository.GetAllAsync(false))
                .Where(p => p.NotificationId == id).ToList();
        }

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

        public async Task<IEnumerable<MovementNotification>> GetAllWithChildren()
        {
            // Calls the base class's GetAll directly rather than the override above, so the
            // operator filter and the child loading written in this class are not applied here.
            return await base.GetAll();
        }

        public override Task<MovementNotification> Get(Guid id)
        {
            // Routes the base-class Get through GetOne so that single reads come back with their
            // children attached.
            return GetOne(id);
        }

        /// <summary>
        /// Attaches the same children as GetAll but without the operator filter and without a catch
        /// block, so errors from the lookups reach the caller.
        /// </summary>
        public async Task<MovementNotification> GetOne(Guid id)
        {
            var notification = await _movementNotificationRepository.GetByIdAsync(id);
            notification.PartyList = await this.GetParty(id);
            notification.FacilityList = await this.GetFacility(id);
            notification.AnimalList = await this.GetAnimal(id);
            notification.MessageList = await this.GetMessage(id);
            // The favourite is taken from the party whose NPTP_CDE is "DLR".
            notification.Preneur =
                await this.GetPreneur(notification.PartyList.FirstOrDefault(p => p.NPTP_CDE == "DLR").CDE);
            notification.ComplementaryDataList = await this.GetComplementaryData(id);
            if (notification.REF_NBR != "GetSanitraceIdFromLocalDb")
            {
                notification.CeriseXmlStatus = await _ceriseXmlStatusRepository.GetByIdAsync(notification.REF_NBR);
            }
            return notification;
        }

        public override async Task<bool> InsertOrUpdateAll(IEnumerable<MovementNotification> entity)
        {
            // The single-argument overloads fall back to the ToBeSent default, so saving through
            // them queues the notification for the next Push.
            return await this.InsertOrUpdateAsync(entity);
        }

        public override async Task<bool> InsertOrUpdateAll(IEnumerable<MovementNotification> entity,
            TransmitState transmitState)
        {
            return await this.InsertOrUpdateAsync(entity, transmitState);
        }

        /// <summary>
        /// Each notification is saved independently. A failure marks the result false but does not
        /// stop the rest, and an empty list returns true.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(IEnumerable<MovementNotification> entityList,
            TransmitState state = TransmitState.ToBeSent)
        {
            var success = true;
            foreach (var item in entityList)
            {
                success &= await this.InsertOrUpdateAsync(item, state);
            }

            return success;
        }

        public override async Task<bool> InsertOrUpdate(MovementNotification entity)
        {
            return await this.InsertOrUpdateAsync(entity);
        }

        public override async Task<bool> InsertOrUpdate(MovementNotification entity, TransmitState transmitState)
        {
            return await this.InsertOrUpdateAsync(entity, transmitState);
        }

        public async Task<bool> InsertOrUpdateAsync(MovementNotification entity,
            TransmitState state = TransmitState.ToBeSent)
        {
            try
            {
                // The operator number is stamped on every save, so a notification saved under
                // another user moves to that user's GetAll view.
                var user = await _userManager.GetUser();

                entity.OperateurNumber = user.Numero_Operateur;
                // The parent is written first with the requested state. The child rows below then
                // receive entity.Id as their NotificationId.
                await _movementNotificationRepository.InsertOrUpdateAsync(entity, state);
                // Select is lazy, so the NotificationId assignment runs only when the repository
                // enumerates the sequence, and it changes the caller's Facility objects in place.
                // The same holds for parties and complementary data.
                await _facilityRepository.InsertOrUpdateAll(entity.FacilityList.Select(f =>
                {
                    f.NotificationId = entity.Id;
                    return f;
                }));
                await _partyRepository.InsertOrUpdateAll(entity.PartyList.Select(p =>
                {
                    p.NotificationId = entity.Id;
                    return p;
                }));
                var enumerable = entity.AnimalList.Select(a =>
                {
                    a.NotificationId = entity.Id;
                    return a;
                });
                foreach (var animal in enumerable)
                {
                    // Animals are saved one by one and as DoNotSent whatever state was requested
                    // for the notification.
                    await _animalRepository.InsertOrUpdateAsync(animal, TransmitState.DoNotSent);
                }

                await _favoriManager.InsertOrUpdate(entity.Preneur,
                    TransmitState.DoNotSent);
                // Messages are saved as given, without a NotificationId stamp, so they must
                // already carry the right one, as Push and PushOldWay set before saving.
                await _messageSanitraceRepository.InsertOrUpdateAll(entity.MessageList);
                // A notification in Error releases its animals by setting their Sortie to
                // Guid.Empty, and any other status links them to this notification's Id. For
                // example, re-saving a notification that Push marked Error unlinks its animals.
                if (entity.NotificationStatus != NotificationStatus.Error)
                {
                    await _melrezaManager.UpdateSortie(entity.AnimalList, entity.Id);
                }
                else
                {
                    await _melrezaManager.UpdateSortie(entity.AnimalList, Guid.Empty);
                }

                await _complementaryDataRepository.InsertOrUpdateAll(
                    entity.ComplementaryDataList.Select(a =>
                    {
                        a.NotificationId = entity.Id;
                        return a;
                    }));

                // Called once per save, after all writes have succeeded.
                await _userManager.AddOperation();

                return true;
            }
            catch (Exception ex)
            {
                // Writes made before the exception stay in place, so a failure can leave the
                // parent saved while some children are not.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        public async Task<bool> PushOldWay()
        {
            // Demo users post under the "test/" prefix, and other users post to the bare type name
            // "MovementNotification".
            var endPoint = "test/" + typeof(MovementNotification).Name;
            if ((await _userManager.GetUser()).IsDemo == false)
            {
                endPoint = typeof(MovementNotification).Name;
            }

            // The incoming IsLoading value is kept so that the finally block can restore it. This
            // leaves the indicator on when the push runs inside an outer loading operation.
            var weWillKeepOnLoading = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;
            AppContainer.Container.Resolve<LoadingInfo>().IsLoading = true;
            AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
            AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.MenuSortie.ToLower();
            try
            {
                var success = true;
                var data = await GetData();
                var listToUpdate = data.ToUpdate;
                success = true;
                // Percent counts processed movements up to Total and is not a 0 to 100 value. For
                // example, with 3 movements it moves 1, 2, 3.
                AppContainer.Container.Resolve<LoadingInfo>().Total = listToUpdate.Count;
                foreach (var movement in listToUpdate)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent++;
                    // Set before serialising so that the posted XML carries the local Id.
                    movement.EXT_REF_NBR = movement.Id.ToString();
                    var xmlString = movement.ToXML();
                    var outputResponse = await
                        ApiClient.Connect<BaseSyncOuput>(endPoint, "/" + movement.Id.ToString(),
                            Enumerator.Method.POST, xmlString);
                    // A null response stops the loop at once and leaves the remaining movements
                    // ToBeSent. The finally block still restores IsLoading.
                    if (outputResponse == null)
                    {
                        return false;
                    }

                    success &= outputResponse.Success;
                    // A successful reply with an empty Message leaves the movement untouched and
                    // still ToBeSent, so it is posted again on the next push.
                    if (outputResponse.Success && !string.IsNullOrWhiteSpace(outputResponse.Message))
                    {
                        var message = XmlParser<ResponseEntity<MessageSanitrace>>.XmlToObject(
                            outputResponse.Message, "ResponseEntity");
                        await _messageSanitraceRepository.InsertOrUpdateAll(message.ObjectList.Select(ent =>
                        {
                            ent.NotificationId = movement.Id;
                            return ent;
                        }));

                        // An empty message list from the server means acceptance, and the reply's
                        // Message becomes the operation number shown to the user. Any message
                        // marks the movement as Error.
                        if (!message.ObjectList.Any())
                        {
                            movement.NotificationStatus = NotificationStatus.Sent;
                            movement.REF_NBR = message.Message;
                            Analytics.TrackEvent("MouvementNotificationEvent", new Dictionary<string, string>
                            {
                                {"STATUS", $"Sent without any error"},
                                {"USER", (await _userManager.GetUser()).Username},
                            });
                            await UserDialogs.Instance.AlertAsync(
                                AppResources.AlertNotificationEnvoyeOk + " \n" + AppResources.LabelNumeroOperation +
                                ": " + movement.REF_NBR, null, AppResources.BoutonOk);
                        }
                        else
                        {
                            movement.NotificationStatus = NotificationStatus.Error;
                            await UserDialogs.Instance.AlertAsync(
                                "👎 " + message.ObjectList.Count + " " + AppResources.GenericError);

                            Analytics.TrackEvent("MouvementNotificationEvent", new Dictionary<string, string>
                            {
                                {"STATUS", $"{message.ObjectList.Count} error(s)"},
                                {"USER", (await _userManager.GetUser()).Username},
                            });
                        }

                        // Saving as DoNotSent takes the movement out of the next GetData. The save
                        // also reruns the Sortie update, so an Error here unlinks the animals.
                        success &= await this.InsertOrUpdateAsync(movement, TransmitState.DoNotSent);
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

        public override Task<bool> Push(string apiUrl = null, string filter = null, object[] parameters = null,
            Dictionary<string, object> remoteParameters = null)
        {
            // The URL, filter and parameter arguments are ignored, and pushing goes through the
            // parameterless Push.
            return this.Push();
        }

        /// <summary>
        /// Unlike PushOldWay, this posts to the same endpoint for every user, wraps each movement
        /// in a BaseSyncInput, and reads the reply as a ResponseEntity directly.
        /// </summary>
        public async Task<bool> Push()
        {
            var endPoint = typeof(MovementNotification).Name;
            var weWillKeepOnLoading = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;
            AppContainer.Container.Resolve<LoadingInfo>().IsLoading = true;
            AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
            // The Process label is set only when no outer operation was loading, so an outer
            // caller's label is kept.
            if (!weWillKeepOnLoading)
            {
                AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.MenuSortie.ToLower();
            }

            try
            {
                var success = true;
                var data = await GetData();
                var listToUpdate = data.ToUpdate;
                success = true;
                AppContainer.Container.Resolve<LoadingInfo>().Total = listToUpdate.Count;
                foreach (var movement in listToUpdate)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent++;
                    // Each animal's passport version is checked against the SRC facility and the
                    // movement date before sending. If no facility has NFTP_CDE "SRC", the check
                    // is skipped for that movement.
                    var srcFacility = movement.FacilityList.FirstOrDefault(t => t.NFTP_CDE == "SRC");
                    if (srcFacility != null)
                    {
                        foreach (var animal in movement.AnimalList)
                        {
                            await _melrezaManager.CheckPassportVersionAtThisTime(animal,
                                srcFacility.SNUN_CDE,
                                movement.OCR_DTE);
                        }
                    }



                    movement.EXT_REF_NBR = movement.Id.ToString();

                    // Each POST carries a one-item ToUpdate list, in the same shape GetData
                    // produces, so each movement gets its own reply.
                    var listModel = new BaseSyncInput<MovementNotification, Guid>()
                        {ToUpdate = new List<MovementNotification>() {movement}};
                    var xmlString = listModel.ToXML();
                    var response =
                        await ApiClient.Connect<ResponseEntity<MessageSanitrace>>(endPoint, null, Enumerator.Method.POST, xmlString);

                    if (response == null)
                    {
                        return false;
                    }

                    success &= response.Success;
                    if (response.Success && !string.IsNullOrWhiteSpace(response.Message))
                    {
                        var me = await _userManager.GetUser();

                        var errorDictValue = "";
                        // Error codes are checked before the integer parse, so a numeric Message
                        // that is a CodeError key is treated as an error and not as an operation
                        // number.
                        if (Constant.CodeError().TryGetValue(response.Message, out errorDictValue))
                        {
                            movement.NotificationStatus = NotificationStatus.Error;

                            var description = "";
                            // The first returned object's Description, if any, is appended to the
                            // dictionary text. Without objects, the stored description is the
                            // dictionary text followed by a newline.
                            if (response.ObjectList.Count() > 0)
                            {
                                description = response.ObjectList[0].Description;
                            }

                            var mes = new MessageSanitrace()
                            {
                                NotificationId = movement.Id,
                                Code = response.Message,
                                Description = errorDictValue + "\n" + description
                            };
                            // A local error message is created under the movement's Id, so
                            // GetMessage returns it with the notification.
                            await _messageSanitraceRepository.InsertOrUpdateAsync(mes);
                            await UserDialogs.Instance.AlertAsync("👎 " + errorDictValue + "\n" + description);
                            Analytics.TrackEvent("MouvementNotificationEvent", new Dictionary<string, string>
                            {
                                {"STATUS", $"Error with {movement.Id} from {me.Numero_Operateur}"},
                                {"USER", me.Username},
                            });
                        }
                        else if (int.TryParse(response.Message, out int v))
                        {
                            movement.NotificationStatus = NotificationStatus.Sent;
                            movement.REF_NBR = v.ToString();
                            Analytics.TrackEvent("MouvementNotificationEvent", new Dictionary<string, string>
                            {
                                {"STATUS", "Sent without any error"},
                                {"USER", me.Username},
                            });
                            // Success is shown as a four-second toast that is not awaited, while
                            // errors use an awaited alert.
                            UserDialogs.Instance.Toast(new ToastConfig(
                                AppResources.AlertNotificationEnvoyeOk + " \n" + AppResources.LabelNumeroOperation +
                                ": " + movement.REF_NBR)
                            {
                                Position = ToastPosition.Bottom,
                                Duration = TimeSpan.FromSeconds(4)
                            });
                        }
                        else
                        {
                            // A reply that is neither a known code nor an integer is stored as
                            // Error, with no local message record.
                            movement.NotificationStatus = NotificationStatus.Error;
                            await UserDialogs.Instance.AlertAsync("👎 " + AppResources.GenericError);

                            Analytics.TrackEvent("MouvementNotificationEvent", new Dictionary<string, string>
                            {
                                {"STATUS", $"Error with {movement.Id} from {me.Numero_Operateur}"},
                                {"USER", me.Username},
                            });
                        }

                        // Like PushOldWay, saving as DoNotSent takes the movement out of GetData
                        // and applies the Sortie rule for its new status.
                        success &= await this.InsertOrUpdateAsync(movement, TransmitState.DoNotSent);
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


        /// <summary>
        /// Each animal's record is fetched by the animal's REF_NBR, and its Sortie is set to the
        /// given id before it is saved back one at a time.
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

        public async Task GetMelrezaOutOfThisHerd(List<Animal> animalList)
        {
            foreach (var animal in animalList)
            {
            }
        }

        protected override Task<BaseSyncInput<MovementNotification, Guid>> GetData(string filter, object[] parameters)
        {
            // The filter and parameters are ignored, and GetData builds the batch the same way for
            // every caller.
            return this.GetData();
        }

        /// <summary>
        /// ToUpdate comes from this class's GetAll, so it holds the current operator's
        /// notifications with children loaded. If that read fails, ToUpdate is empty.
        /// </summary>
        public async Task<BaseSyncInput<MovementNotification, Guid>> GetData()
        {
            var _toBeUploaded = new List<MovementNotification>();
            var _toBeDeleted = new List<Guid>();

            _toBeUploaded.AddRange(
                (await this.GetAll(false))
                .Where(result => result.TransmitState == TransmitState.ToBeSent));
            // Deletion candidates come straight from the repository with GetAllAsync(true) and no
            // operator filter; only their Ids are kept. Push and PushOldWay read only ToUpdate.
            _toBeDeleted.AddRange(
                (await _movementNotificationRepository.GetAllAsync(true)).Where(result =>
                        result.TransmitState == TransmitState.ToBeDeleted)
                    .Select(result => result.Id));

            return new BaseSyncInput<MovementNotification, Guid>()
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };
        }

        public async Task<List<MovementNotification>> GetAllWhichAreTransportedByMe()
        {
            var result = new List<MovementNotification>();
            var listMovementNotification = await GetAll();

            // Vehicles are fetched with the literal "currentUser" as the user argument.
            var listVeh = await AppContainer.Container.Resolve<IVehiculeManager>().GetAllFromUser("currentUser");


            foreach (var item in listMovementNotification.ToList())
            {
                // A notification is kept when its LIC_PLT equals a vehicle's LicencePlate exactly,
                // and the order follows GetAll.
                if (listVeh.Find(veh => veh.LicencePlate == item.LIC_PLT) != null)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        public async Task<List<MovementNotification>> GetAllImport()
        {
            // The GetAll* filters below select on NOTP_CDE codes and sort newest When first. For
            // example, import keeps "MMUNL" and export keeps "MMLOD" or "MMEPO".
            return (await GetAll()).Where(not => not.NOTP_CDE == "MMUNL").OrderByDescending(mv => mv.When).ToList();
        }

        public async Task<List<MovementNotification>> GetAllExport()
        {
            return (await GetAll()).Where(not => not.NOTP_CDE == "MMLOD" || not.NOTP_CDE == "MMEPO").OrderByDescending(mv => mv.When).ToList();
        }

        public async Task<List<MovementNotification>> GetAllNationalTransport()
        {
            return (await GetAll()).Where(not => not.NOTP_CDE == "MMTRS").OrderByDescending(mv => mv.When).ToList();
        }

        public async Task<List<MovementNotification>> GetAllNegociant()
        {
            // Returns every notification of the current operator, with no code filter and no
            // sorting.
            var result = await GetAll();
            return result.ToList();
        }

        public async Task<List<MovementNotification>> GetAllSortie()
        {
            // Three codes count as sortie here: "MMDPR", "MMDPS" and "MMDPD".
            return (await GetAll())
                .Where(not => not.NOTP_CDE == "MMDPR" || not.NOTP_CDE == "MMDPS" || not.NOTP_CDE == "MMDPD")
                .OrderByDescending(mv => mv.When).ToList();
        }


        public async Task<List<MovementNotification>> GetAllCleaning()
        {
            return (await GetAll()).Where(not => not.NOTP_CDE == "CLEAN").OrderByDescending(mv => mv.When).ToList();
        }

        public async Task<List<string>> GetAllLicencePlateInUse()
        {
            var LicPlateInUse = new List<string>();
            // Only national transports still at NoStatus count as using a plate. A plate appears
            // once per such transport, so two pending transports with the same plate give a
            // duplicate entry.
            var allNatTransport = (await GetAllNationalTransport()).Where(
                tr => tr.NotificationStatus == NotificationStatus.NoStatus);
            var listVeh = await AppContainer.Container.Resolve<IVehiculeManager>().GetAllFromUser("currentUser");


            foreach (var item in allNatTransport)
            {
                if (listVeh.Find(veh => veh.LicencePlate == item.LIC_PLT) != null)
                {
                    LicPlateInUse.Add(item.LIC_PLT);
                }
            }


            return LicPlateInUse;
        }

        public async Task<bool> Check4Update(string operationId, Guid notificationId)
        {
            try
            {
                // The request path is "/{operationId}/{notificationId}" under the
                // "CeriseXmlStatusEntity" endpoint.
                var endpoint = $"/{operationId}/{notificationId}";
                var result =
                    await ApiClient.Connect<ResponseEntity<CeriseXmlStatusEntity>>("CeriseXmlStatusEntity", endpoint);
                // Returns true whenever the request completes, with or without objects, and false
                // only when it throws.
                if (result.ObjectList.Any())
                {
                    var cerise = result.ObjectList[0];
                    return true;
                }

                return true;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsThereAnyUnsent(string operatorNumber)
        {
            // Uses the given operatorNumber rather than the logged-in user, and checks for
            // ToBeSent rows, the same state GetData queues for pushing.
            return ((await _movementNotificationRepository.GetAllAsync(false)).Where(mov => mov.OperateurNumber == operatorNumber)).Where(result =>
                    result.TransmitState == TransmitState.ToBeSent).Any();
        }

        public async Task<bool> Any(System.Linq.Expressions.Expression<Func<MovementNotification, bool>> predicate)
        {
            // Hands the expression to the repository's AnyAsync, unlike the other queries here
            // that read the table and filter it in this class.
            return await _movementNotificationRepository.AnyAsync(predicate);
        }
    }
}
