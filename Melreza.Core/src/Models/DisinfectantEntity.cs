/*
 * A disinfectant lookup row in DisinfectantEntity with an integer key, a name and a code.
 */
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("DisinfectantEntity")]
    public class DisinfectantEntity : BaseEntity, IHasPrimaryKey<int>
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Nom { get; set; }
        public string Code { get; set; }
    }
}
