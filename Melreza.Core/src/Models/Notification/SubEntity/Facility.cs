/*
 * SQLite row for a facility tied to a notification. Id and NotificationId are left out of XML
 * serialization, while the four code strings are written.
 */
using SyneRex.CoreShared.Models;
using SQLite;
using System;
using System.Xml.Serialization;

namespace Melreza.Core.Models.Notification.SubEntity
{
    [Table("Facility")]
    public class Facility : BaseEntity,  IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        [XmlIgnore]
        public Guid Id { get; set; }

        [XmlIgnore]
        public Guid NotificationId { get; set; }
        
        public string NFTP_CDE { get; set; }
        public string CDE { get; set; }
        public string SNUN_CDE { get; set; }
        public string FALO_REF_NBR { get; set; }
        #endregion

        #region Methods
        public Facility()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Copies NotificationId and the four codes but chains to the default constructor, so the
        /// copy has its own new Id. A null argument throws NullReferenceException.
        /// </summary>
        public Facility(Facility theOriginal) : this()
        {
            this.NotificationId = theOriginal.NotificationId;
            this.CDE = theOriginal.CDE;
            this.NFTP_CDE = theOriginal.NFTP_CDE;
            this.FALO_REF_NBR = theOriginal.FALO_REF_NBR;
            this.SNUN_CDE = theOriginal.SNUN_CDE;
        }
        #endregion Methods
    }
}
