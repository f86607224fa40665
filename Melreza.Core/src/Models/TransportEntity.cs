using static SyneRex.CoreShared.Common.Enum.Enumerator;
using SyneRex.CoreShared.Models;
using SQLite;
using System;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Représente un trasport, généré par la déclaration de sortie d'un melreza
    /// </summary>
    [Table("TransportEntity")]
    public class TransportEntity : BaseEntity , IHasPrimaryKey<Guid>
    {
        #region Properties
        /// <summary>
        /// PK de la table
        /// </summary>
        [PrimaryKey]

        public Guid Id { get; set; }

        /// <summary>
        /// Numéro d'opérateur du transporteur
        /// </summary>
        public string NumeroOperateurTransporteur { get; set; }     
	    /// <summary>
        /// Numéro d'opérateur attribué au singleton de Operateur (donc le notre)
        /// </summary>
	    public string NumeroOperateurAcheteur { get; set; }
        /// <summary>
        /// Numéro d'opérateur du vendeur du melreza
        /// </summary>
        public string NumeroOperateurVendeur { get; set; }
        /// <summary>
        /// Addresse de chargement
        /// </summary>
        public string AdresseChargement { get; set; }
        /// <summary>
        /// Addresse de destination
        /// </summary>
        public string AdresseDestination { get; set; }
        /// <summary>
        /// Date de chargement
        /// </summary>
        public DateTime DateChargement { get; set; }
        /// <summary>
        /// Date de Dechargement
        /// </summary>
        public DateTime DateDechargement { get; set; }
        /// <summary>
        /// Etat du transport
        /// </summary>
        public State State { get; set; }
        /// <summary>
        /// Liste des bovins sorti
        /// </summary>
        public string MelrezaList { get; set; }

        #endregion
    }
}
