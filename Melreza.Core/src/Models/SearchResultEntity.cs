using System;
using System.Collections.Generic;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models.Notification;
using SQLite;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Représente un résultat de recherche de boucle de Melreza
    /// </summary>
    public class SearchResultEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        /// <summary>
        /// Id en base de donnée
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Identifiant utilisateur
        /// </summary>
        public string UserOperator { get; set; }
        /// <summary>
        /// Nombre de notification trouvées
        /// </summary>
        public int TotalResult { get; set; }
        /// <summary>
        /// Liste de notification de naissance
        /// </summary>
        public List<AnimalNotification> NaissanceList { get; set; }
        /// <summary>
        /// Lits des notifications de sortie
        /// </summary>
        public List<MovementNotification> SortieList { get; set; }
        /// <summary>
        /// Liste des notification d'ICA
        /// </summary>
        public List<FoodChainNotification> IcaList { get; set; }
        /// <summary>
        /// Every list starts empty rather than null, so callers can add to or count them without a
        /// null check.
        /// </summary>
        public SearchResultEntity() 
        {
            // A fresh Guid per instance means two results created in a row never share a key, even
            // with identical content.
            Id = System.Guid.NewGuid();
            NaissanceList = new List<AnimalNotification>();
            SortieList = new List<MovementNotification>();
            IcaList = new List<FoodChainNotification>();
        }
    }
}
