/*
 * Holds one treatment entry, stored in the SQLite "Treatment" table and serialized to XML without
 * its Id, NotificationId or animal list. The constructor's defaults are the unset markers that the
 * completeness check tests against.
 */
using SyneRex.CoreShared.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Melreza.Core.Models.Notification.SubEntity
{
    [Table("Treatment")]
    public class Treatment : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        [XmlIgnore]
        public Guid Id { get; set; }

        [XmlIgnore]
        public Guid NotificationId { get; set; }

        [Ignore]
        [XmlIgnore]
        public List<Animal> AnimalList { get; set; }

        public string NFTT_CDE { get; set; }

        public int MEDC_ID { get; set; }
        public DateTime TMT_DTE_FRM { get; set; }
        public DateTime TMT_DTE_TO { get; set; }
        public int WAI_PER { get; set; }
        #endregion

        #region Methods
        public Treatment()
        {
            NFTT_CDE = "ADD";
            Id = Guid.NewGuid();
            // -1 marks the waiting period as unset; the check requires above -1, so 0 counts as
            // given.
            WAI_PER = -1;
            AnimalList = new List<Animal>();
        }

        internal bool AreInfoCompleteNValid()
        {
            // Days truncates toward zero, so TO two hours before FRM gives 0 and passes.
            return MEDC_ID > 0 && !string.IsNullOrWhiteSpace(NFTT_CDE) && TMT_DTE_FRM != default(DateTime) && TMT_DTE_TO != default(DateTime) && WAI_PER > -1 && (TMT_DTE_TO - TMT_DTE_FRM).Days >= 0 && AnimalList.Count > 0;
        }

        internal Treatment Clone()
        {
            // Shallow copy, so both treatments share the same AnimalList instance.
            var o = this.MemberwiseClone() as Treatment;
            o.Id = Guid.NewGuid();
            return o;
        }
        #endregion Methods
    }
}
