/*
 * SQLite row in the CeriseXmlStatusEntity table recording a status for one notification: its
 * NotificationId, SanitelId, status enum, summary, sent date and error count.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using SQLite;
using System;

namespace Melreza.Core.Models.Notification.Response
{
    [Table("CeriseXmlStatusEntity")]
    public class CeriseXmlStatusEntity : BaseEntity, IHasPrimaryKey<string>
    {
        #region Properties
        [PrimaryKey]
        public string Id { get; set; }
        public string SanitelId { get; set; }
        public Guid NotificationId { get; set; }
        public Enumerator.CeriseXmlStatus Status { get; set; }
        public string Summary { get; set; }
        public DateTime SentDate { get; set; }
        public int ErrorCount { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Sets nothing, so unlike the Guid-keyed entities, the string Id stays null until
        /// assigned.
        /// </summary>
        public CeriseXmlStatusEntity()
        {
        }
        #endregion Methods
    }
}
