using SyneRex.CoreShared.Models;
using System.Collections.Generic;
using SQLite;
using System.Xml.Serialization;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Entitié représentant un troupeau en base de donnée (sqlite)
    /// </summary>
    public class TroupeauEntity : BaseEntity, IHasPrimaryKey<string>
    {
        #region Properties
        /// <summary>
        /// Identifiant d'un troupeau, ici c'est le numéro exploitation (numéro EDE)
        /// </summary>
        [PrimaryKey]
        [XmlElement("Numero_Troupeau")]
        public string Id { get; set; }                                                                                   
        /// <summary>
        /// Liste des bovins d'un troupeau. Note : Pas besoin de le stocker en base pour de dispose au sein du modèle
        /// </summary>
        [Ignore]
        public List<MelrezaEntity> MelrezaList { get; set; }
        /// <summary>
        /// Adresse du troupeau
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// Numero operateur du détenteur du troupeau
        /// </summary>
        public string NumeroOperateur { get; set; }
        /// <summary>
        /// Lieu
        /// </summary>
        public string Facility { get; set; }
        /// <summary>
        /// Status sanitaire du troupeau
        /// </summary>
        public string Status_IBR { get; set; }
        /// <summary>
        /// Status sanitaire du troupeau
        /// </summary>
        [Ignore]
        public StatusEntity Status { get; set; }
        /// <summary>
        /// Liste des bovins dans la réservation du troupeau, format "FR,BE,ES,ES"
        /// </summary>
        public string ListBoucle { get; set; }
        /// <summary>
        /// Liste des BVD Test du troupeau
        /// </summary>
        [Ignore]
        public List<BoucleEntity> BoucleList { get; set; }
        /// <summary>
        /// Nombre d'animaux dans le troupeau
        /// </summary>
        public int AnimalCount { get; set; }
        /// <summary>
        /// Signataire de la FWA ou non
        /// </summary>
        public bool SignataireFWA { get; set; }
        /// <summary>
        /// Signataire de la BIO ou non
        /// </summary>
        public bool SignataireBIO { get; set; }
        /// <summary>
        /// Signataire de la PCV ou non
        /// </summary>
        public bool SignatairePCV { get; set; }
        /// <summary>
        /// Signataire de la SPIGVA ou non
        /// </summary>
        public bool SignataireSPIGVA { get; set; }
        /// <summary>
        /// Signatire de la BACTERIO Ou non 
        /// </summary>
        public bool SignataireBACTERIO { get; set; }
        /// <summary>
        /// Signataire de l'AWE Ou non
        /// </summary>
        public bool SignataireAWE { get; set; }
        /// <summary>
        /// Signataire de l'AWE+ Ou non
        /// </summary>
        public bool SignataireAWEPlus { get; set; }

        /// <summary>
        /// Le numéro opérateur du vétérinaire 
        /// </summary>
        public string VeterinaryOperatorNumber { get; set; }
        /// <summary>
        /// Le nom (ex. Monsieur Untel adresse, ou Société xxx)
        /// </summary>
        public string VeterinaryName { get; set; }

        #endregion
        
        /// <summary>
        /// Constructeur
        /// </summary>
        public TroupeauEntity() : base()
        {
            // Only BoucleList is created here; MelrezaList and Status stay null until something
            // assigns them.
            BoucleList = new List<BoucleEntity>();
        }

        /// <summary>
        /// Indique si le troupeau est bloqué ou non()
        /// </summary>
        /// <returns></returns>
        public bool IsBlocked()
        {
            // Always returns false whatever the herd's status, so callers never see a blocked herd
            // through this method.
            return false;
        }
        
        /// <summary>
        /// Le troupeau doit subir une analyse lait complémentaire que les analyses obligatoire Bvd et Ibr
        /// </summary>
        /// <returns>true si le troupeau est sous FWA ou SPIGVA</returns>
        internal bool IsEligibleForComplementaryScreen()
        {
            // Any one of the AWE, FWA or SPIGVA flags is enough; the other signatory flags play no
            // part.
            return this.SignataireAWE || this.SignataireFWA || this.SignataireSPIGVA;
        }
    }
}
