/*
 * An establishment with a string key, operator number, address and name; with no [Table]
 * attribute, SQLite-net names its table after the class.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Newtonsoft.Json;
using SQLite;

namespace Melreza.Core.Models
{
    public class EtablissementEntity : BaseEntity, IHasPrimaryKey<string>
    {
        [PrimaryKey] public string Id { get; set; }
        public string Numero_Operateur { get; set; }
        public string Address { get; set; }
        public string Nom { get; set; }
    }
}
