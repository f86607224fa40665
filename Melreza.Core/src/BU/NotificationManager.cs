/*
 * Keeps the device's local copy of notifications in step with the server and works out which ones
 * the signed-in user should see. Download pulls the server list over XML, wipes the user's current
 * notifications, generates responses, stores the new set and pushes responses back. Push sends
 * locally changed notifications and pending deletions, then marks the sent ones synchronised.
 * Reads go through GetAll or GetOne, which rebuild each notification from three repositories: its
 * response, its paragraphs and each paragraph's spans. Writes walk the same tree in the opposite
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using Melreza.Core.Service;
using Melreza.Core.Service.Xml;

namespace Melreza.Core.BU
{
    public class NotificationManager
        : BaseSyncManager<NotificationEntity, Guid>, INotificationManager
    {
        private INotificationRepository _notificationRepository;
        private INotificationResponseManager _responseManager;
        private INotificationParagraphRepository _paragraphRepository;
        private INotificationSpanRepository _spanRepository;
        private IUserManager _userManager;

        /// <summary>
        /// The notification repository goes to the base sync manager and is also kept in a field,
        /// so base operations and the overrides here use the same store.
        /// </summary>
        public NotificationManager(
            INotificationRepository notificationRepository,
            INotificationResponseManager responseManager,
            INotificationParagraphRepository paragraphRepository,
            INotificationSpanRepository spanRepository,
            IUserManager userManager
            ) : base(notificationRepository)
        {
            _notificationRepository = notificationRepository;
            _responseManager = responseManager;
            _paragraphRepository = paragraphRepository;
            _spanRepository = spanRepository;
            _userManager = userManager;
        }

        /// <summary>
        /// Removes the notification, then each of its paragraphs, then its response. Results are
        /// AND-ed, so one failed step makes the result false, but the later deletes still run.
        /// </summary>
        public override async Task<bool> Delete(NotificationEntity entity)
        {
            bool success = true;

            success = await _notificationRepository.DeleteAsync(entity);

            foreach (var item in entity.ParagraphList)
            {
                success &= await _paragraphRepository.DeleteAsync(item);
            }

            success &= await _responseManager.Delete(entity.NotificationResponseEntity);

            return success;
        }

        /// <summary>
        /// Sends one raw DELETE statement per id, naming the table after NotificationEntity. It
        /// returns whether the count of executed statements matches the number of ids given.
        /// </summary>
        public async Task<bool> Doom(List<Guid> EntityList)
        {
            int check = 0;

            foreach (var item in EntityList)
            {
                await _notificationRepository.ExecuteAsync($"DELETE FROM {nameof(NotificationEntity)} WHERE Id='{item}'");
                check++;
            }

            return check == EntityList.Count;
        }

        public async Task<bool> Download()
        {

            // Any exception during fetch, parsing or storage is reported through the resolved
            // IAppCenterEventHandlerService and turned into false.
            try
            {
                string XmlResult = await ApiClient.Connect(nameof(NotificationEntity), null, Enumerator.Method.GET, null, "application/xml");
                var result = XmlParser<ResponseEntity<NotificationEntity>>.XmlToObject(XmlResult, "ResponseEntity");

                List<NotificationEntity> notificationList = result.ObjectList;

                var success = result.Success;

                // The steps run only when the server reported success, and in this order. The old
                // notifications are cleared before the new list is inserted. Responses are
                // generated before the insert, which saves each entity's
                // NotificationResponseEntity. The app's notification info is then refreshed from
                // the unread set.
                if (success)
                {
                    success &= await DeleteOld(notificationList);
                    success &= await _responseManager.GenerateResponse(notificationList);
                    success &= await InsertOrUpdateAsync(notificationList);
                    success &= await _responseManager.Push();
                    App.NotificationInfo.UpdateInfo(await GetNewNotification());
                }

                return success;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes every notification that GetAll currently returns for this user, together with
        /// its paragraphs and response, so only the list about to be stored remains visible.
        /// </summary>
        public async Task<bool> DeleteOld(List<NotificationEntity> objectList)
        {
            bool result = true;

            var CurrentNotifications = await GetAll(false);

            foreach (var item in CurrentNotifications)
            {
                result &= await Delete(item);
            }

            return result;
        }

        /// <summary>
        /// After the user filter, each notification gets its response, paragraphs and spans
        /// attached. The full paragraph table is read once per notification and the full span table
        /// once per paragraph, then both are filtered in memory by parent Id.
        /// </summary>
        public async override Task<IEnumerable<NotificationEntity>> GetAll(bool withDeleted = false)
        {
            IEnumerable<NotificationEntity> NotiList = await _notificationRepository.GetAllAsync();
            var ConcernedNotif = await WhatIsForMe(NotiList);

            foreach (var item in ConcernedNotif)
            {
                item.NotificationResponseEntity = await _responseManager.GetByNotificationId(item.Id);

                item.ParagraphList = (await _paragraphRepository.GetAllAsync()).Where(p => p.NotificationId == item.Id).ToList();

                foreach (var paragraph in item.ParagraphList)
                {
                    paragraph.SpanList = (await _spanRepository.GetAllAsync()).Where(s => s.ParagraphId == paragraph.Id).ToList(); ;

                }
            }

            return ConcernedNotif.ToList();
        }

        /// <summary>
        /// A notification is kept only when all three tests pass; an empty text field counts as
        /// matching anyone. The user test is a substring match on Username. For example,
        /// UserConcerned "userA;userB" matches user "userB".
        /// </summary>
        private async Task<List<NotificationEntity>> WhatIsForMe(IEnumerable<NotificationEntity> list)
        {
            var user = await _userManager.GetUser("CurrentUser");
            var UserNotifToRetrieve = new List<NotificationEntity>();
            foreach (var item in list)
            {
                if (string.IsNullOrWhiteSpace(item.UserConcerned) || item.UserConcerned.Contains(user.Username))
                {
                    if (item.VersionConcerned == AppContainer.Container.Resolve< IBuildNumberProvider>().GetBuildVersion() || string.IsNullOrWhiteSpace(item.VersionConcerned))
                    {
                        // UserTypeConcerned is treated as bit flags. Zero or All admits everyone.
                        // Otherwise any shared bit is enough: 0b0110 & 0b0010 = 0b0010, which is
                        // non-zero, so the user is included.
                        if (item.UserTypeConcerned == 0 || item.UserTypeConcerned==Enumerator.UserType.All || ((item.UserTypeConcerned & user.UserType) != 0))
                        {
                            UserNotifToRetrieve.Add(item);
                        }
                    }
                }
            }

            return UserNotifToRetrieve;
        }

        public async Task<IEnumerable<NotificationEntity>> GetAllWithChildren()
        {
            return await GetAll();
        }

        /// <summary>
        /// Builds the sync payload. ToUpdate holds the user's notifications, with their children,
        /// whose response is NOT_SYNCHRONISED. ToDelete holds the ids of notifications in
        /// WAITING_DELETE, read directly with GetAllAsync(true) rather than through the user
        /// filter.
        /// </summary>
        public async Task<BaseSyncInput<NotificationEntity, Guid>> GetData()
        {
            List<NotificationEntity> _toBeUploaded = new List<NotificationEntity>();
            List<Guid> _toBeDeleted = new List<Guid>();

            _toBeUploaded.AddRange((await GetAllWithChildren()).Where(result => result.NotificationResponseEntity.TransmitState == Enumerator.TransmitState.NOT_SYNCHRONISED));
            _toBeDeleted.AddRange((await _notificationRepository.GetAllAsync(true)).Where(result => result.TransmitState == Enumerator.TransmitState.WAITING_DELETE).Select(result => result.Id));



            return new BaseSyncInput<NotificationEntity, Guid>()
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };
        }

        public override Task<NotificationEntity> Get(Guid id)
        {
            return GetOne(id);
        }

        /// <summary>
        /// Loads by Id without the user filter, then attaches the response, paragraphs and spans
        /// the same way GetAll does.
        /// </summary>
        public async Task<NotificationEntity> GetOne(Guid id)
        {
            NotificationEntity noti = await _notificationRepository.GetByIdAsync(id);
            var user = (await _userManager.GetUser("CurrentUser")).Username;

            noti.NotificationResponseEntity = await _responseManager.GetByNotificationId(id);

            noti.ParagraphList = (await _paragraphRepository.GetAllAsync()).Where(p => p.NotificationId == id).ToList();

            foreach (var paragraph in noti.ParagraphList)
            {
                paragraph.SpanList = (await _spanRepository.GetAllAsync()).Where(s => s.ParagraphId == paragraph.Id).ToList(); ;

            }

            return noti;
        }

        public async override Task<bool> InsertOrUpdateAll(IEnumerable<NotificationEntity> entity, Enumerator.TransmitState transmitState)
        {
            return await InsertOrUpdateAsync(entity, transmitState);
        }

        /// <summary>
        /// Without an explicit state, writes mark the data NOT_SYNCHRONISED so the next Push picks
        /// it up.
        /// </summary>
        public async override Task<bool> InsertOrUpdateAll(IEnumerable<NotificationEntity> entity)
        {
            return await InsertOrUpdateAsync(entity, Enumerator.TransmitState.NOT_SYNCHRONISED);
        }

        /// <summary>
        /// Saves each entity in turn. A failure does not stop the loop; it only makes the overall
        /// result false.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(IEnumerable<NotificationEntity> entityList, Enumerator.TransmitState state = Enumerator.TransmitState.NOT_SYNCHRONISED)
        {
            bool success = true;
            foreach (var item in entityList)
            {
                success &= await InsertOrUpdateAsync(item, state);
            }

            return success;
        }

        public async override Task<bool> InsertOrUpdate(NotificationEntity entity, Enumerator.TransmitState transmitState)
        {
            return  await InsertOrUpdateAsync(entity, transmitState);
        }

        public async override Task<bool> InsertOrUpdate(NotificationEntity entity)
        {
            return await InsertOrUpdateAsync(entity, Enumerator.TransmitState.NOT_SYNCHRONISED);
        }

        /// <summary>
        /// Writes the notification, its response and its paragraphs with the given state. Each
        /// span's ParagraphId is set from its paragraph before saving so the span links to it.
        /// Spans are always stored as NOT_SYNCHRONISED, whatever state was passed.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(NotificationEntity entity, Enumerator.TransmitState state = Enumerator.TransmitState.NOT_SYNCHRONISED)
        {
            bool success = true;


            success &= await _notificationRepository.InsertOrUpdateAsync(entity, state);
            success &= await _responseManager.InsertOrUpdate(entity.NotificationResponseEntity, state);

            foreach (var item in entity.ParagraphList)
            {
                success &= await _paragraphRepository.InsertOrUpdateAsync(item, state);

                foreach (var span in item.SpanList)
                {
                    span.ParagraphId = item.Id;
                    success &= await _spanRepository.InsertOrUpdateAsync(span, Enumerator.TransmitState.NOT_SYNCHRONISED);
                }
            }

            return success;

        }

        /// <summary>
        /// Serialises GetData's payload to XML and sends it with PUT. A null reply returns false
        /// and changes nothing locally.
        /// </summary>
        public async Task<bool> Push()
        {
            try
            {
                bool success = true;

                var uploaded = await GetData();

                string data = uploaded.ToXML();
                var resultXml = await ApiClient.Connect<BaseSyncOuput>(nameof(NotificationEntity), null, Enumerator.Method.PUT, data);

                if (resultXml == null)
                {
                    return false;
                }

                success &= resultXml.Success;

                // Only after the server accepts the payload are the pending ids removed locally.
                // The uploaded notifications are then rewritten as SYNCHRONISED so they drop out
                // of the next GetData.
                if (resultXml.Success)
                {
                    await Doom(uploaded.ToDelete);
                    success &= await InsertOrUpdateAsync(uploaded.ToUpdate, Enumerator.TransmitState.SYNCHRONISED);
                }


                return success;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        public async Task<bool> PushResponse()
        {
            return await _responseManager.Push();
        }

        public async Task<bool> IsThereAnyNew()
        {
            var notifList = await GetNewNotification();
            return notifList.Any();
        }

        /// <summary>
        /// Unread means the attached response has IsRead false. The filter is lazy, so it runs each
        /// time the caller enumerates the result.
        /// </summary>
        public async Task<IEnumerable<NotificationEntity>> GetNewNotification()
        {
            var all = await GetAll();
            return all.Where(no => no.NotificationResponseEntity.IsRead == false);
        }
    }
}
