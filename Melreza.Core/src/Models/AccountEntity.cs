/*
 * Defines the SQLite-mapped account row in table ATAccount, keyed by an integer Id, with address,
 * VAT number, type and comment columns and a computed Label for display.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Melreza.Core.Localisation;
using SQLite;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Declares no members; the mapped account type is ATAccount below.
    /// </summary>
    public class AccountEntity
    {
    }

    [Table("ATAccount")]
    public class ATAccount : BaseEntity, IHasPrimaryKey<int>
    {
        /// <summary>
        /// Id also appears as the last part of Label.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string name { get; set; }
        public string OperatorNumber { get; set; }
        public string street { get; set; }
        /// <summary>
        /// Stored as an int, so any leading zeros in the input are not kept.
        /// </summary>
        public int street_number { get; set; }
        public int postal_code { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string tva_number { get; set; }
        public string type { get; set; }
        public string comment { get; set; }

        /// <summary>
        /// Display text that combines address, VAT number and Id. Example: "Dupont - Rue X (5000
        /// Namur) - TVA 123 - Nr Velvalin 42".
        /// </summary>
        public string Label => $"{name} - {street} ({postal_code} {city}) - TVA {tva_number} - Nr Velvalin {Id}";
    }
}
