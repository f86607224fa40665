using SyneRex.CoreShared.Models;
using System.Collections.Generic;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Représente un objet de synchro 
    /// </summary>
    public class SynchronizeEntity : BaseEntity, IHasPrimaryKey<string>
    {
        #region Properties
        /// <summary>
        /// PK de la table
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// A t-on déjà synchronisé ou non
        /// </summary>
        public bool HasBeenSynchronized { get; set; }
        /// <summary>
        /// Liste à synchroniser. C'est une liste d'object car il peut y avoir des bovins, des notifications pour l'instant
        /// </summary>
        public List<object> ToSynchronize { get; set; }
        /// <summary>
        /// List composé des réponses du web service 
        /// </summary>
        public List<object> Response { get; set; }
        #endregion
    }
}
