using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Medicine lookup row; the key comes from the caller.
    /// </summary>
    [Table("MedicamentEntity")]
    public class MedicamentEntity : BaseEntity, IHasPrimaryKey<int>
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Nom { get; set; }
    }
}
