/*
 * A named group of animals for one operator, stored in LotEntity with a Guid key and a quarantine
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("LotEntity")]
    public class LotEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public string Nom { get; set; }

        public string Numero_Operateur { get; set; }

        /// <summary>
        /// Stored in the table but left out of XML, so a lot built from XML keeps the constructor's
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool IsQuarantine { get; set; }

        /// <summary>
        /// Not a table column; it only travels in XML under the name MelrezaList.
        /// </summary>
        [Ignore]
        [XmlArray("MelrezaList")]
        public List<MelrezaEntity> MelrezaList { get; set; }

        /// <summary>
        /// Gives each lot a fresh key; MelrezaList stays null until it is filled.
        /// </summary>
        public LotEntity()
        {
            this.Id = Guid.NewGuid();
            this.IsQuarantine = false;
        }
    }
}
