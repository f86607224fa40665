using System.Collections.Generic;
using System.Linq;
using Melreza.Core.Models.NotificationCenterEntity;
using Melreza.Core.Views.NotificationCenter.Control;

namespace Melreza.Core
{
    /// <summary>
    /// The notification bell of the home top bar and its count of unread notices.
    /// </summary>
    public class NotificationInfo
    {
        public NotificationIcon Icon { get; } = new NotificationIcon();

        /// <summary>
        /// The bell turns red with the count while any notice is unread.
        /// </summary>
        public void UpdateInfo(IEnumerable<NotificationEntity> newNotificationList)
        {
            var number = newNotificationList?.Count() ?? 0;
            Icon.UpdateUI(number > 0, number);
        }
    }
}
