using static SyneRex.CoreShared.Common.Enum.Enumerator;
using SyneRex.CoreShared.Models;
using SQLite;
using System;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Représente une sortie de l'exploitation du melreza
    /// </summary>
    [Table("SortieEntity")]
    public class SortieEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        /// <summary>
        /// PK de la table
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; }
        /// <summary>
        /// Date de déclaration de passation du melreza (envoi de la notification au sanitrale)
        /// </summary>
        public DateTime DateDeDeclaration { get; set; }
        /// <summary>
        /// Date de sortie de l'exploitation du melreza
        /// </summary>
        public DateTime DateDeSortie { get; set; }
        /// <summary>
        /// Date prévue de chargment
        /// </summary>
        public DateTime DatePrevueDeChargement { get; set; }
        /// <summary>
        /// Numéro d'operateur de l'acheteur
        /// </summary>
        public string NumeroOperateurAcheteur { get; set; }
        /// <summary>
        /// Numéro d'operateur du vendeur du melreza
        /// </summary>
        public string NumeroOperateurVendeur { get; set; }
        /// <summary>
        /// Prix du melreza à la vente
        /// </summary>
        public float Prix { get; set; }
        /// <summary>
        /// Etat de la sortie
        /// </summary>
        public State State { get; set; }
        /// <summary>
        /// Date de signature
        /// </summary>
        public DateTime DateSignature { get; set; }
        /// <summary>
        /// Liste des bovins dans la sortie
        /// </summary>
        public string MelrezaList { get; set; }
        #endregion
    }
}
