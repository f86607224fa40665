/*
 * SQLite row for a party tied to a notification. Id and NotificationId are kept out of XML
 * serialization, while the CDE and NPTP_CDE codes are written.
 */
using SyneRex.CoreShared.Models;
using SQLite;
using System;
using System.Xml.Serialization;

namespace Melreza.Core.Models.Notification.SubEntity
{
    [Table("Party")]
    public class Party : BaseEntity,  IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        [XmlIgnore]
        public Guid Id { get; set; }

        [XmlIgnore]
        public Guid NotificationId { get; set; }
        public string CDE { get; set; }
        public string NPTP_CDE { get; set; }
        #endregion

        #region Methods
        public Party()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Chains to the default constructor, so the copy gets a new Id, while NotificationId and
        /// both codes are copied.
        /// </summary>
        public Party(Party theOriginal) : this()
        {
            this.NotificationId = theOriginal.NotificationId;
            this.NPTP_CDE = theOriginal.NPTP_CDE;
            this.CDE = theOriginal.CDE;
        }
        #endregion Methods
    }
}
