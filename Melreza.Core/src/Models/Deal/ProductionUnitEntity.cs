/*
 * SQLite row in the ProductionUnitEntity table pairing a string Id key with Operator and Facility
 * strings; it has no behavior.
 */
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models.Deal
{
    [Table("ProductionUnitEntity")]
    public class ProductionUnitEntity : BaseEntity, IHasPrimaryKey<string>
    {
        #region Properties
        [PrimaryKey]
        public string Id { get; set; }
        public string Operator { get; set; }
        public string Facility { get; set; }
        #endregion Properties
    }
}
