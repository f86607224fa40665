/*
 * SQLite row holding a Code and a Description tied to a notification through NotificationId.
 */
using SyneRex.CoreShared.Models;
using SQLite;
using System;

namespace Melreza.Core.Models.Notification.Response
{
    public class MessageSanitrace : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid NotificationId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Each instance gets a new Guid as its key, so rows built this way get distinct keys.
        /// </summary>
        public MessageSanitrace()
        {
            Id = Guid.NewGuid();
        }
        #endregion Methods
    }
}
