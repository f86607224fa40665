/*
 * Stores animal notifications locally with their child records (parties, facilities, animals,
 * complementary data and messages), which sit in separate repositories linked by NotificationId,
 * and pushes pending notifications to the server. Saving stamps the current operator on the
 * notification and writes it with a transmit state. It then relinks every child to the parent id
 * and records each animal's REF_NBR as a boucle to be added; deleting removes the children and
 * marks those boucles to be removed. Reads keep only the current operator's notifications and
 * rebuild their child lists by scanning each child repository. Push sends each pending
 * notification alone, reacts to the response code and saves it back as already synced, reporting
 * progress through the LoadingInfo object resolved from the shared container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Constant;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter;
using Xamarin.Forms;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Notifications are keyed by Guid; the base sync manager receives the notification repository
    /// and the entity name, and the overrides below add the child-record handling around it.
    /// </summary>
    public class AnimalNotificationManager : BaseSyncManager<AnimalNotification, Guid>, IAnimalNotificationManager
    {
        private readonly IAnimalNotificationRepository _animalNotificationRepository;
        private readonly IPartyRepository _partyRepository;
        private readonly IFacilityRepository _facilityRepository;
        private readonly IAnimalRepository _animalRepository;
        private readonly IMessageSanitraceRepository _messageSanitraceRepository;
        private readonly IUserManager _userManager;
        private readonly IMelrezaRepository _melrezaRepository;
        private readonly IComplementaryDataRepository _complementaryDataRepository;
        private readonly IBoucleRepository _boucleRepository;
        private readonly ICeriseXmlStatusRepository _ceriseXmlStatusRepository;

        public AnimalNotificationManager(IAnimalNotificationRepository animalNotificationRepository,
            IPartyRepository partyRepository,
            IFacilityRepository facilityRepository, 
            IAnimalRepository animalRepository,
            IMessageSanitraceRepository messageSanitraceRepository,
            IUserManager userManager,
            IMelrezaRepository melrezaRepository,
            IComplementaryDataRepository complementaryDataRepository,
            IBoucleRepository boucleRepository,
            ICeriseXmlStatusRepository ceriseXmlStatusRepository) : base(animalNotificationRepository, null, nameof(AnimalNotification))
        {
            _animalNotificationRepository = animalNotificationRepository;
            _partyRepository = partyRepository;
            _facilityRepository = facilityRepository;
            _animalRepository = animalRepository;
            _messageSanitraceRepository = messageSanitraceRepository;
            _userManager = userManager;
            _melrezaRepository = melrezaRepository;
            _complementaryDataRepository = complementaryDataRepository;
            _boucleRepository = boucleRepository;
            _ceriseXmlStatusRepository = ceriseXmlStatusRepository;
        }

        /// <summary>
        /// Parties and facilities go first, then a boucle removal entry for each animal with a
        /// REF_NBR, and the notification itself last. The result is true only if every party,
        /// facility and notification delete returned true; boucle writes do not affect it.
        /// </summary>
        public override async Task<bool> Delete(AnimalNotification entity)
        {
            var success = true;
            foreach (var party in entity.PartyList)
            {
                // Using &= instead of returning early means every remaining delete is still
                // attempted after one fails.
                success &= await _partyRepository.DeleteAsync(party);
            }
            foreach (var facility in entity.FacilityList)
            {
                success &= await _facilityRepository.DeleteAsync(facility);
            }
            foreach (var animal in entity.AnimalList)
            {
                if (!string.IsNullOrWhiteSpace(animal.REF_NBR))
                {
                    // The boucle is keyed by the animal's REF_NBR and filed under the SNUN_CDE of
                    // the facility whose NFTP_CDE is "DST". The pending change lives in
                    // BoucleState, while the transmit state passed here is ALREADY_SYNCED.
                    await _boucleRepository.InsertOrUpdateAsync(new BoucleEntity
                    {
                        BoucleState = BoucleState.TO_BE_REMOVED,
                        Id = animal.REF_NBR,
                        NumeroTroupeau = entity.FacilityList.FirstOrDefault(f => f.NFTP_CDE == "DST").SNUN_CDE
                    }, TransmitState.ALREADY_SYNCED);
                }
            }
            return success &= await _animalNotificationRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// The withDeleted argument is not passed on, and only notifications whose OperateurNumber
        /// matches the current user are returned. Any exception is posted to the App Center handler
        /// and an empty list comes back, so callers see the same result for failure and for no
        /// data.
        /// </summary>
        public override async Task<IEnumerable<AnimalNotification>> GetAll(bool withDeleted = false)
        {
            try
            {
                var user = await _userManager.GetUser("CurrentUser");
                var current = user.Numero_Operateur;
                var listNotification = (await _animalNotificationRepository.GetAllAsync()).Where(mov => mov.OperateurNumber == current).ToList();
                foreach (var notif in listNotification)
                {
                    // Each child loader reads its whole repository and filters in memory, so the
                    // work grows with the number of notifications times the number of child rows.
                    notif.PartyList = await GetParty(notif.Id);
                    notif.FacilityList = await GetFacility(notif.Id);
                    notif.AnimalList = await GetAnimal(notif.Id);
                    notif.ComplementaryDataList = await GetComplementaryData(notif.Id);
                    
                    // A REF_NBR equal to this literal skips the status lookup; any other value,
                    // such as the operation number Push stores, is used as the CeriseXmlStatus id.
                    if (notif.REF_NBR != "GetSanitraceIdFromLocalDb")
                        notif.CeriseXmlStatus = await _ceriseXmlStatusRepository.GetByIdAsync(notif.REF_NBR);
                    
                    var message = await GetMessage(notif.Id);
                    // This keeps MessageList non-null on every notification GetAll returns.
                    if (message is null)
                        notif.MessageList = new List<MessageSanitrace>();
                    else
                        notif.MessageList = message;
                }
                return listNotification;
            }
            catch (Exception ex)
            {
                IAppCenterEventHandlerService myEventHandler = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
                await myEventHandler.PostExceptionAsync(ex);
                return new List<AnimalNotification>();
            }
        }

        /// <summary>
        /// Returns an empty list, not null, when no message carries this notification id; the other
        /// child loaders below follow the same pattern.
        /// </summary>
        public async Task<List<MessageSanitrace>> GetMessage(Guid notificationId)
        {
            var message = (await _messageSanitraceRepository.GetAllAsync()).Where(p => p.NotificationId == notificationId).ToList();
            return message;
        }

        public async Task<List<Party>> GetParty(Guid notificationId)
        {
            var party = (await _partyRepository.GetAllAsync()).Where(p => p.NotificationId == notificationId).ToList();
            return party;
        }

        public async Task<List<Facility>> GetFacility(Guid notificationId)
        {
            var facility = (await _facilityRepository.GetAllAsync()).Where(f => f.NotificationId == notificationId).ToList();
            return facility;
        }

        public async Task<List<Animal>> GetAnimal(Guid notificationId)
        {
            var animal = (await _animalRepository.GetAllAsync()).Where(f => f.NotificationId == notificationId).ToList();
            return animal;
        }

        public async Task<List<ComplementaryDataEntity>> GetComplementaryData(Guid id)
        {
            var data = (await _complementaryDataRepository.GetAllAsync()).Where(p => p.NotificationId == id)
                .ToList();
            return data;
        }


        /// <summary>
        /// ToUpdate comes from GetAll, so it holds only the current operator's notifications with
        /// children loaded and WAITING_FOR_SYNC state. ToDelete reads the repository with the true
        /// flag and keeps the ids in TO_BE_DELETED state without an operator filter.
        /// </summary>
        private async Task<BaseSyncInput<AnimalNotification, Guid>> GetData()
        {
            var _toBeUploaded = new List<AnimalNotification>();
            var _toBeDeleted = new List<Guid>();
            _toBeUploaded.AddRange((await GetAll()).Where(result => result.TransmitState == TransmitState.WAITING_FOR_SYNC));
            _toBeDeleted.AddRange((await _animalNotificationRepository.GetAllAsync(true)).Where(result => result.TransmitState == TransmitState.TO_BE_DELETED).Select(result => result.Id));
            return new BaseSyncInput<AnimalNotification, Guid>
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };
        }

        /// <summary>
        /// Routes the base lookup through GetOne so callers of Get also receive the child lists.
        /// </summary>
        public override Task<AnimalNotification> Get(Guid id)
        {
            return GetOne(id);
        }

        /// <summary>
        /// Unlike GetAll, there is no operator filter, no exception handling, and
        /// ComplementaryDataList is not loaded; MessageList is assigned straight from GetMessage.
        /// </summary>
        public async Task<AnimalNotification> GetOne(Guid id)
        {
            var notification = await _animalNotificationRepository.GetByIdAsync(id);

            notification.PartyList = await GetParty(id);
            notification.FacilityList = await GetFacility(id);
            notification.AnimalList = await GetAnimal(id);
            notification.MessageList = await GetMessage(id);

            if (notification.REF_NBR != "GetSanitraceIdFromLocalDb")
                notification.CeriseXmlStatus = await _ceriseXmlStatusRepository.GetByIdAsync(notification.REF_NBR);



            return notification;
        }

        /// <summary>
        /// The overload without a state queues the notifications for Push by saving them as
        /// WAITING_FOR_SYNC.
        /// </summary>
        public override Task<bool> InsertOrUpdateAll(IEnumerable<AnimalNotification> entity)
        {
            return InsertOrUpdateAll(entity, TransmitState.WAITING_FOR_SYNC);
        }

        /// <summary>
        /// Each entity goes through the same steps as the single InsertOrUpdate. The method returns
        /// true whenever no exception escapes, since repository results are not checked.
        /// </summary>
        public override async Task<bool> InsertOrUpdateAll(IEnumerable<AnimalNotification> entityList, TransmitState state = TransmitState.WAITING_FOR_SYNC)
        {
            foreach (var entity in entityList) 
            {
                // Overwrites any existing operator number, so the notification belongs to whoever
                // is logged in at save time; GetAll filters on this value.
                entity.OperateurNumber = (await _userManager.GetUser("CurrentUser")).Numero_Operateur;

                await _animalNotificationRepository.InsertOrUpdateAsync(entity, state);
                // NotificationId is set inside the Select as a side effect, so the link is made
                // while the repository enumerates the sequence. Messages are saved without this
                // relinking and must already carry their NotificationId.
                await _facilityRepository.InsertOrUpdateAll(entity.FacilityList.Select(f => { f.NotificationId = entity.Id; return f; }));
                await _partyRepository.InsertOrUpdateAll(entity.PartyList.Select(p => { p.NotificationId = entity.Id; return p; }));
                await _animalRepository.InsertOrUpdateAll(entity.AnimalList.Select(a => { a.NotificationId = entity.Id; return a; }));
                await _complementaryDataRepository.InsertOrUpdateAll(entity.ComplementaryDataList.Select(a => { a.NotificationId = entity.Id; return a; }));
                await _messageSanitraceRepository.InsertOrUpdateAll(entity.MessageList);
                foreach (var animal in entity.AnimalList)
                {
                    if (!string.IsNullOrWhiteSpace(animal.REF_NBR))
                    {
                        await _boucleRepository.InsertOrUpdateAsync(new BoucleEntity
                        {
                            BoucleState = BoucleState.TO_BE_ADDED,
                            Id = animal.REF_NBR,
                            NumeroTroupeau = entity.FacilityList.FirstOrDefault(f => f.NFTP_CDE == "DST").SNUN_CDE,
                        }, TransmitState.ALREADY_SYNCED);
                    }
                }

                // One operation is counted per saved notification, including the re-saves Push
                // makes after a server response.
                await _userManager.AddOperation();
            }

            return true;
        }

        public override Task<bool> InsertOrUpdate(AnimalNotification entity)
        {
            return InsertOrUpdate(entity, TransmitState.WAITING_FOR_SYNC);
        }

        /// <summary>
        /// The parent row is written with the given state before its children. A re-save with
        /// ALREADY_SYNCED, as Push does, therefore also rewrites every child and boucle entry.
        /// </summary>
        public override async Task<bool> InsertOrUpdate(AnimalNotification entity, TransmitState state = TransmitState.WAITING_FOR_SYNC)
        {
            entity.OperateurNumber = (await _userManager.GetUser("CurrentUser")).Numero_Operateur;

            await _animalNotificationRepository.InsertOrUpdateAsync(entity, state);
            await _facilityRepository.InsertOrUpdateAll(entity.FacilityList.Select(f => { f.NotificationId = entity.Id; return f; }));
            await _partyRepository.InsertOrUpdateAll(entity.PartyList.Select(p => { p.NotificationId = entity.Id; return p; }));
            await _animalRepository.InsertOrUpdateAll(entity.AnimalList.Select(a => { a.NotificationId = entity.Id; return a; }));
            await _complementaryDataRepository.InsertOrUpdateAll(entity.ComplementaryDataList.Select(a => { a.NotificationId = entity.Id; return a; }));
            await _messageSanitraceRepository.InsertOrUpdateAll(entity.MessageList);
            foreach (var animal in entity.AnimalList)
            {
                if (!string.IsNullOrWhiteSpace(animal.REF_NBR))
                {
                    await _boucleRepository.InsertOrUpdateAsync(new BoucleEntity
                    {
                        BoucleState = BoucleState.TO_BE_ADDED,
                        Id = animal.REF_NBR,
                        NumeroTroupeau = entity.FacilityList.FirstOrDefault(f => f.NFTP_CDE == "DST").SNUN_CDE,
                    }, TransmitState.ALREADY_SYNCED);
                }
            }

            await _userManager.AddOperation();

            return true;
        }
        
        /// <summary>
        /// None of the parameters are used; the request always goes to the endpoint named after the
        /// entity.
        /// </summary>
        public override async Task<bool> Push(string apiUrl = null, string filter = null, object[] parameters = null,
            Dictionary<string, object> remoteParameters = null)
        {
            var endPoint = "";
            endPoint = nameof(AnimalNotification) ?? "";

            // Remembers whether an outer loading session is already running. In that case the
            // Process label is left unchanged and the finally block restores IsLoading to true, so
            // this push does not end the outer progress display.
            var weWillKeepOnLoading = AppContainer.Container.Resolve<LoadingInfo>().IsLoading;
            
            AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
            AppContainer.Container.Resolve<LoadingInfo>().IsLoading = true;
            if (!weWillKeepOnLoading)
                AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.MenuNaissances.ToLower();

            try
            {
                var success = true;
                var baseSync = await GetData();
                var movList = baseSync.ToUpdate;
                success = true;

                // Total is the number of pending notifications and Percent counts them one by one;
                // with three pending, Percent moves 1, 2, 3 against a Total of 3.
                AppContainer.Container.Resolve<LoadingInfo>().Total = movList.Count;
                foreach (var movement in movList)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent += 1;
                    // The request carries the local Guid as the external reference number.
                    movement.EXT_REF_NBR = movement.Id.ToString();
                    // Each notification is wrapped in its own sync input and serialized to XML,
                    // giving one POST per notification.
                    var baseSyncInput = new BaseSyncInput<AnimalNotification, Guid> { ToUpdate = new List<AnimalNotification> { movement } };
                    var xmlResult = baseSyncInput.ToXML();
                    
                    var response = await ApiClient.Connect<ResponseEntity<MessageSanitrace>>(endPoint, null, Method.POST, xmlResult);
                    
                    // A null response stops the whole push with false. Notifications not yet
                    // reached stay pending, and the finally block still restores the loading flag.
                    if (response is null)
                        return false;
                    
                    success &= response.Success;
                    // A response with Success false only makes the result false. The notification
                    // is not re-saved, so it stays WAITING_FOR_SYNC and GetData selects it again
                    // on the next push.
                    if (response.Success && !string.IsNullOrWhiteSpace(response.Message))
                    {
                        var me = await _userManager.GetUser("CurrentUser");
                        var errorDictValue = "";

                        // The message is first looked up as a known error code; only if that fails
                        // is it parsed as an operation number. For example "12345", if absent from
                        // the dictionary, marks the notification SENT with REF_NBR "12345", while
                        // any non-numeric unknown message falls through to the generic error
                        // branch.
                        if (Constant.CodeError()
                            .TryGetValue(response.Message, out errorDictValue))
                        {
                            movement.NotificationStatus = NotificationStatus.ERROR;
                            var description = "";
                            // The server description, when present, is taken from the first
                            // returned object and appended below the mapped error text.
                            if (response.ObjectList.Count() > 0)
                            {
                                description = response.ObjectList[0].Description;
                            }
                            MessageSanitrace messageSanitrace = new MessageSanitrace
                            {
                                NotificationId = movement.Id,
                                Code = response.Message,
                                Description = errorDictValue + "\n" + description
                            };
                            // The error message is stored linked to the notification, so GetAll
                            // and GetOne show it in MessageList.
                            await _messageSanitraceRepository.InsertOrUpdateAsync(messageSanitrace, TransmitState.WAITING_FOR_SYNC);
                            
                            // The alert is awaited, so the push waits here until the user
                            // dismisses it before sending the next notification.
                            await UserDialogs.Instance.AlertAsync($"👎 {errorDictValue}\n{description}");

                            Analytics.TrackEvent("AnimalNotificationEvent",
                                new Dictionary<string, string>
                                {
                                    {"STATUS", $"Error with {movement.Id} from {me.Numero_Operateur}"},
                                    {"USER", me.Username}
                                });

                        }
                        else if (int.TryParse(response.Message, out var operationNumber))
                        {
                            movement.NotificationStatus = NotificationStatus.SENT;
                            movement.REF_NBR = operationNumber.ToString();
                            Analytics.TrackEvent("AnimalNotificationEvent",
                                new Dictionary<string, string>
                                {
                                    {"STATUS", $"Sent without any error"},
                                    {"USER", me.Username}
                                });
                            
                            var config = new ToastConfig(AppResources.AlertNotificationEnvoyeOk + " \n" + $"{AppResources.LabelNumeroOperation}: {movement.REF_NBR}")
                            {
                                Position = ToastPosition.Bottom,
                                Duration = TimeSpan.FromSeconds(4)
                            };
                            // The toast is not awaited; it shows for four seconds while the loop
                            // continues.
                            UserDialogs.Instance.Toast(config);
                            
                        }
                        else
                        {
                            movement.NotificationStatus = NotificationStatus.ERROR;
                            await UserDialogs.Instance.AlertAsync($"👎 {AppResources.GenericError}");
                            Analytics.TrackEvent("AnimalNotificationEvent",
                                new Dictionary<string, string>
                                {
                                    {"STATUS", $"Error with {movement.Id} from {me.Numero_Operateur}"},
                                    {"USER", me.Username}
                                });
                        }
                        // Every outcome in this branch, the error ones included, saves the
                        // notification as ALREADY_SYNCED, so GetData does not select it for a
                        // later push.
                        success &= await InsertOrUpdate(movement, TransmitState.ALREADY_SYNCED);
                    }
                }
                
                return success;
            }
            catch (Exception ex)
            {
                // Any exception ends the push with false after being posted to App Center;
                // notifications already re-saved keep their new state.
                IAppCenterEventHandlerService myEventHandler = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
                await myEventHandler.PostExceptionAsync(ex);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early return on a null response.
                AppContainer.Container.Resolve<LoadingInfo>().IsLoading = weWillKeepOnLoading;
            }
        }

        /// <summary>
        /// Issues a GET on the CeriseXmlStatusEntity endpoint with the operation and notification
        /// ids as the path. It returns true whenever the request completes without throwing, and
        /// false after posting an exception.
        /// </summary>
        public async Task<bool> Check4Update(string operationId, Guid notificationId)
        {
            try
            {
                var path = $"/{operationId}/{notificationId}";
                var result = await ApiClient.Connect<ResponseEntity<CeriseXmlStatusEntity>>(nameof(CeriseXmlStatusEntity),
                    path, Method.GET);
                if (result.ObjectList.Any())
                {
                    var interResult = result.ObjectList[0];
                }
                return true;
            }
            catch (Exception ex)
            {
                IAppCenterEventHandlerService myEventHandler = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
                await myEventHandler.PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// Filters on the operator number given by the caller, not the current user, and reports
        /// whether any of that operator's notifications are still WAITING_FOR_SYNC.
        /// </summary>
        public async Task<bool> IsThereAnyUnsent(string operatorNumber)
        {
            return (await _animalNotificationRepository.GetAllAsync())
                .Where(mov => mov.OperateurNumber == operatorNumber)
                .Where(result => result.TransmitState == TransmitState.WAITING_FOR_SYNC).Any();
        }

        /// <summary>
        /// Hands the predicate straight to the repository, so it is evaluated there.
        /// </summary>
        public async Task<bool> Any(System.Linq.Expressions.Expression<Func<AnimalNotification, bool>> predicate)
        {
            return await _animalNotificationRepository.AnyAsync(predicate);
        }

        /// <summary>
        /// The list must hold at least one notification, because the abortion flag comes from the
        /// first one only. That flag then applies to the animals of every notification, and every
        /// animal is checked even after one fails.
        /// </summary>
        public async Task<bool> CheckDataConsistency(List<AnimalNotification> notificationList)
        {
            var success = true;
            bool avorton = false;
            
            if (notificationList[0].TypeNaissance == TypeNaissance.AVORTEMENT)
            {
                avorton = true;
            }
            foreach (var animal in notificationList.SelectMany(a => a.AnimalList))
            {
                success &= await CheckDataConsistency(animal, avorton);
            }

            return success;
        }

        /// <summary>
        /// An animal fails if its birth date is more than ten years before today, or if it has no
        /// MRK_NBR and the birth is not an abortion. For an abortion, an empty MRK_NBR with a
        /// recent birth date passes. The checks are synchronous and wrapped in completed tasks.
        /// </summary>
        private Task<bool> CheckDataConsistency(Animal animal, bool avorton)
        {
            if (animal.BTH_DTE < DateTime.Today.AddYears(-10))
                return Task.FromResult(false);
            
            if (!avorton && string.IsNullOrEmpty(animal.MRK_NBR))
                return Task.FromResult(false);
            
            return Task.FromResult(true);
        }
    }
}
