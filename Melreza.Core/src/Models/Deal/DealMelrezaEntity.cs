using SyneRex.CoreShared.Models;
using SQLite;
using System.Xml.Serialization;

namespace Melreza.Core.Models.Deal
{
    [Table("DealMelrezaEntity")]
    public class DealMelrezaEntity : BaseEntity, IHasPrimaryKey<string>
    {
        #region Properties
        /// <summary>
        /// Composite key built as "DealId-MelrezaId". The setter discards its value so SQLite can
        /// still map the column, and the key always follows the two fields.
        /// </summary>
        [XmlIgnore]
        [PrimaryKey]
        public string Id
        {
            get
            {
                // For example, a deal Guid plus MelrezaId "BE123" gives "<guid>-BE123". A null
                // MelrezaId leaves a trailing dash.
                return $"{this.DealId}-{this.MelrezaId}";
            }
            set { }
        }
        public string Intentionvente_id { get; set; }
        public string Mrk_nbr { get; set; }
        public string Intentionventeanimalstatus_id { get; set; }
        public System.Guid DealId { get; set; }
        public string MelrezaId { get; set; }
        public double Price { get; set; }
        public bool Unloaded { get; set; }
        #endregion Properties
    }
}
