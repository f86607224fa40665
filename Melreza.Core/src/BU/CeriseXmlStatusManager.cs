/*
 * Fetches status records for notifications from a remote API and stores them through the
 * repository. The single-record Download builds a path from an operation id and a notification id.
 * It saves the first returned record with the PendingRecept state and returns it, or returns null
 * on an empty result or any exception. The list overload calls that download for notifications
 * with no status yet, or whose status is Received or Sent and is more than four minutes old. The
 * other methods pass straight through to the repository.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.Response;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    public class CeriseXmlStatusManager : ICeriseXmlStatusManager
    {
        /// <summary>
        /// Set once by the constructor; every data access in this class goes through it.
        /// </summary>
        private ICeriseXmlStatusRepository _repository;

        public CeriseXmlStatusManager(ICeriseXmlStatusRepository repository)
        {
            _repository = repository;
        }

        public async Task<bool> Delete(CeriseXmlStatusEntity entity)
        {
            return await _repository.DeleteAsync(entity);
        }

        public async Task<CeriseXmlStatusEntity> Download(string operationId, Guid notificationId)
        {
            try
            {
                // For operationId "A1" the request path is "/A1/" followed by the Guid text.
                var url = $"/{operationId}/{notificationId}";

                var response = await ApiClient.Connect<ResponseEntity<CeriseXmlStatusEntity>>(nameof(CeriseXmlStatusEntity), url);
                // Only the first element is used; any further records in the list are ignored.
                if (response.ObjectList.Any() && response.ObjectList[0] != null)
                {
                    // The stored record is marked PendingRecept rather than the
                    // DownloadedFromServer default.
                    await InsertOrUpdateAsync(response.ObjectList[0], TransmitState.PendingRecept);
                    return response.ObjectList[0];
                }
                return null;
            }
            catch (Exception ex)
            {
                // The exception goes to the resolved event handler and becomes a null result, so
                // callers see a failed download the same way as an empty one.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }

        public async Task<bool> Download<T>(List<T> notificationList) where T : SanitraceNotification
        {
            var allOK = true;
            foreach (var notif in notificationList)
            {
                // Once a download returns null, allOK stays false and the rest of the list is
                // skipped, so later notifications keep their current status.
                if (notif.REF_NBR != "GetSanitraceIdFromLocalDb" && allOK)
                {
                    if (notif.CeriseXmlStatus == null)
                    {
                        notif.CeriseXmlStatus = await Download(notif.REF_NBR, notif.Id);
                        allOK &= notif.CeriseXmlStatus != null;
                    }
                    else if (notif.CeriseXmlStatus == null || notif.CeriseXmlStatus.Status == CeriseXmlStatus.Received || notif.CeriseXmlStatus.Status == CeriseXmlStatus.Sent)
                    {
                        // For When at 10:00, a refresh happens only after 10:04 local time.
                        if (DateTime.Now > notif.When.AddMinutes(4))
                        {
                            notif.CeriseXmlStatus = await Download(notif.REF_NBR, notif.Id);
                            allOK &= notif.CeriseXmlStatus != null;
                        }
                    }
                }
            }
            return allOK;
        }

        public async Task<CeriseXmlStatusEntity> GetOne(string id)
        {
            return await _repository.GetByIdAsync(id);
        }

        public async Task<bool> InsertOrUpdateAsync(IEnumerable<CeriseXmlStatusEntity> entityList, TransmitState state = TransmitState.DownloadedFromServer)
        {
            var result = true;
            foreach (var item in entityList)
            {
                var res = await InsertOrUpdateAsync(item, state);
                // Every item is still written after a failure; the result is true only if all
                // writes succeed, and true for an empty list.
                result = result && res;
            }
            return result;
        }

        public async Task<bool> InsertOrUpdateAsync(CeriseXmlStatusEntity entity, TransmitState state = TransmitState.DownloadedFromServer)
        {
            return await _repository.InsertOrUpdateAsync(entity, state);
        }
    }
}
