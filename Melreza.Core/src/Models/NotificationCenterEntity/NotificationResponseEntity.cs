/*
 * SQLite row for a user's response to a notification, with its read state and its received and
 * read times.
 */
using SyneRex.CoreShared.Models;
using SQLite;
using System;

namespace Melreza.Core.Models.NotificationCenterEntity
{
    public class NotificationResponseEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid NotificationId { get; set; }
        public string UserIdentifiant { get; set; }
        public string Response { get; set; }
        public bool IsRead { get; set; }
        public DateTime ReceivedOn { get; set; }
        public DateTime ReadOn { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Sets only Id. IsRead starts false, and ReceivedOn and ReadOn stay at DateTime.MinValue
        /// until set.
        /// </summary>
        public NotificationResponseEntity()
        {
            Id = Guid.NewGuid();
        }
        #endregion Methods
    }
}
