using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// The user's answer to each notice of the notification centre. A notice read on the device
    /// is saved as a pending change and goes up through the base push.
    /// </summary>
    public class NotificationResponseManager : BaseSyncManager<NotificationResponseEntity, Guid>, INotificationResponseManager
    {
        private IUserManager _userManager;

        public NotificationResponseManager(INotificationResponseRepository notificationResponseRepository, IUserManager userManager)
            : base(notificationResponseRepository)
        {
            _userManager = userManager;
        }

        /// <summary>
        /// Gives every notice an answer linked to it. An answer sent by the server is kept as it
        /// is; a notice without one gets a new, unread answer for the current user.
        /// </summary>
        public async Task<bool> GenerateResponse(List<NotificationEntity> notificationList)
        {
            var username = (await _userManager.GetUser())?.Username;

            foreach (NotificationEntity notification in notificationList)
            {
                if (notification.NotificationResponseEntity == null)
                {
                    notification.NotificationResponseEntity = new NotificationResponseEntity
                    {
                        UserIdentifiant = username,
                        IsRead = false,
                        ReceivedOn = DateTime.Now
                    };
                }

                notification.NotificationResponseEntity.NotificationId = notification.Id;
            }

            return true;
        }

        public async Task<NotificationResponseEntity> GetByNotificationId(Guid notificationId)
        {
            return await Repository.GetAsync(r => r.NotificationId == notificationId);
        }
    }
}
