using System;
using SQLite;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Models;
using Newtonsoft.Json;
using static SyneRex.CoreShared.Common.Enum.Enumerator;
using System.Xml.Serialization;

namespace Melreza.Core.Models
{
    /// <summary>
    /// The ear-tag barcode is the key, so scanning the same tag twice collides on insert instead of
    /// adding a second row.
    /// </summary>
    [XmlRoot("BoucleEntity")]
    [Table("BoucleEntity")]
    public class BoucleEntity : BaseEntity, IHasPrimaryKey<string>
    {
        /// <summary>
        /// Correspond au code barre d'une boucle normé
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string NumeroTroupeau { get; set; }

        /// <summary>
        /// Prêt/Utilisé/Donné => que l'on garde en local
        /// </summary>
        [XmlIgnore]
        public BoucleState BoucleState { get; set; }

        /// <summary>
        /// Date du scan pour avoir une indication sur le temps en stock
        /// </summary>
        public DateTime DateAjoutStock { get; set; }
    }
}
