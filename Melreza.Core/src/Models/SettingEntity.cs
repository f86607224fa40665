using System;
using SyneRex.CoreShared.Models;
using SQLite;
using System.Xml.Serialization;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Entité représentant un setting dans la base (fichier de configuration sous forme de base de donnée)
    /// qui est utilisé au sein de l'application MELREZA
    /// </summary>
    [XmlRoot("SettingEntity")]
    [Table("SettingEntity")]
    public class SettingEntity : BaseEntity, IHasPrimaryKey<string>
    {        
        #region Properties
        /// <summary>
        /// PK de table SettingEntity. Ici il n'y a qu'une seul entré dans cette table. Nous ne gérerons pas l'ajout de <see cref="Operateur"/>, pour un souci de simplicité
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        /// <summary>
        /// Numéro opérateur
        /// </summary>
        public string NumeroOperateur { get; set; }
        /// <summary>
        /// Identifiant
        /// </summary>
        public string Identifiant { get; set; }        
        /// <summary>
        /// Langue selectionné (fr/en)
        /// </summary>
        public string Langue { get; set; }
        /// <summary>
        /// Domaine de l'api
        /// </summary>
        public string ApiAdresse { get; set; }
        /// <summary>
        /// Both addresses and the counter are stored in the single settings row along with the
        /// other fields.
        /// </summary>
        public string ApiAdresseBackup { get; set; }
        public int OperationCounter { get; set; }

        /// <summary>
        /// Left unset this holds DateTime.MinValue, so any comparison against it reads as a request
        /// made long ago.
        /// </summary>
        public DateTime LastConnectionRequest { get; set; }
        #endregion
    }
}
