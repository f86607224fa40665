using System;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Models;
using SQLite;
using System.Xml.Serialization;
using Melreza.Core.Localisation;

namespace Melreza.Core.Models.Notification.SubEntity
{
    /// <summary>
    /// Représente un animal (Melreza ou Porcin) pour l'exécution d'une notification
    /// </summary>
    [Table("Animal")]
    public class Animal : BaseEntity, IHasPrimaryKey<Guid>
    {
        /// <summary>
        /// Id en base de données (SQLite)
        /// </summary>
        [PrimaryKey]
        [XmlIgnore]
        public Guid Id { get; set; }

        /// <summary>
        /// Orphelin en mort né, fausse couche ou bien en mort d'un melreza présent
        /// </summary>
        [XmlIgnore]
        public Guid NotificationId { get; set; }

        /// <summary>
        /// L'identifiant de l'animal pour la notification
        /// </summary>
        public string REF_NBR { get; set; }
        /// <summary>
        /// La version du marquage en cours, plutôt Numéro exploitation (Transport)
        /// </summary>
        public string PPT_VRS_NBR { get; set; }
        /// <summary>
        /// Le type de la marque (Electronique, Officielle")
        /// </summary>
        public string MACT_CDE { get; set; }
        /// <summary>
        /// Le numéro de la marque
        /// </summary>
        public string MRK_NBR { get; set; }
        /// <summary>
        /// Le numéro de la marque de la mère
        /// </summary>
        public string ANML_REF_NBR_MHR { get; set; }
        /// <summary>
        /// Le numéro de la marque de la mère génétique
        /// </summary>
        public string ANML_REF_NBR_MHR_GTC { get; set; }
        /// <summary>
        /// L'espèce de l'animal (Melreza ou Porcin)
        /// </summary>
        public string ANSB_CDE { get; set; }
        /// <summary>
        /// Le type racial de l'animal (Laitiere, Rustique, Viande ...)
        /// </summary>
        public string ANRT_CDE { get; set; }
        /// <summary>
        /// Le type d'age à la mort de l'animal (LIV pour l'instant, FOE, EMB, FRA)
        /// </summary>
        public string ASRV_CDE { get; set; }
        /// <summary>
        /// Le sexe de l'animal (Femelle, Male, Castré) Fractionnaire  
        /// </summary>
        public string GNDR_CDE { get; set; }
        /// <summary>
        /// Le code couleur en référence à une race (Brune, Charolaise, Parthenaise, ...)
        /// </summary>
        public string HRTP_CDE { get; set; }
        /// <summary>
        /// La date de naissance de l'animal
        /// </summary>
        public DateTime BTH_DTE{ get; set; }
        /// <summary>
        /// La date du deces de l'animal
        /// </summary>
        public DateTime DTH_DTE { get; set; }

        /// <summary>
        /// Private variable to test if the XML serializer will serilize the value or not
        /// </summary>
        public bool ShouldSerializeDTH_DTE()
        {
            // DTH_DTE is written to XML only when set; the XmlSerializer finds this method by its
            // ShouldSerialize name, so the name must match the property.
            return this.DTH_DTE != new DateTime();
        }


        /// <summary>
        /// Ancienneté 'urgence' l'animal (URG, PAS_URG, NON_DCL)
        /// </summary>
        public string PPPU_CDE { get; set; }
        /// <summary>
        /// L'ancienneté de l'animal (. Voir ANCP_CDE dans la documentation Sanitel. (NRM, SYS, NONC, RDQ, INT)
        /// </summary>
        public string ANCP_CDE { get; set; }
        /// <summary>
        /// L'animal a t-il fait l'objet d'un prelevement de DNA (False or True)
        /// </summary>
        public bool DNA_SMP_FLG { get; set; }
        /// <summary>
        /// mln
        /// </summary>
        public bool MLT_BTH_FLG { get; set; }
        /// <summary>
        /// "ANTITYPE TERA"
        /// </summary>
        public bool RCE_PUR_FLG { get; set; }
        /// <summary>
        /// Code de l'agent derrière l'execution de la notification
        /// </summary>
        public string ANCO_CDE { get; set; }
        /// <summary>
        /// l'age avorton
        /// </summary>
        public string AgeAvorton { get; set; }
        /// <summary>
        /// Defaults to species "BOV" and "LIV"; each instance gets a new Guid.
        /// </summary>
        public Animal() : base() {
            Id = System.Guid.NewGuid();
            //Valeur par défaut
            ANSB_CDE = "BOV";
            // "LIV" is the only ASRV_CDE value the XML comment on that property says is used for
            // now.
            ASRV_CDE = "LIV";
        }


        /// <summary>
        /// Anything other than "FEM", null included, gets the bull image.
        /// </summary>
        internal string GetImageSexe()
        {
            if(GNDR_CDE == "FEM")
            {
                return "cowr.png";
            }
            return "bullr.png";
        }
        /// <summary>
        /// Retourne la robe en annonée
        /// </summary>
        /// <remarks> Annonce le type racial pour une mieux compréhension par les utilisateurs. A défaut de la robe</remarks>
        /// <returns>La chaine de caractère en anglais ou français. Sinon en chaine de caractère vide</returns>
        public string ComprehensiveRobe()
        {
            // A missing or null code returns an empty string.
            if (HRTP_CDE != null && Constant.Robe().TryGetValue(HRTP_CDE, out var robe))
            {
                return robe;
            }
            return string.Empty;
        }
        /// <summary>
        /// Retourne le sexe en annonée
        /// </summary>
        /// <remarks> Annonce le type racial pour une mieux compréhension par les utilisateurs. A défaut de la robe</remarks>
        /// <returns>La chaine de caractère en anglais ou français. Sinon en chaine de caractère vide</returns>
        public string ComprehensiveSexe()
        {
            return Constant.Sexe()[GNDR_CDE];
        }
        /// <summary>
        /// Retourne le sexe en annonée en le tronquant
        /// </summary>
        /// <remarks> Annonce le type racial pour une mieux compréhension par les utilisateurs. A défaut de la robe</remarks>
        /// <returns>La chaine de caractère en anglais ou français. Sinon en chaine de caractère vide</returns>
        public string SexeSymbol()
        {
            // Takes the second word of the label, so a label without a space throws
            // IndexOutOfRangeException.
            return Constant.Sexe()[GNDR_CDE].Split(' ')[1];
        }
        public string ComprehensiveTypeRacial()
        {
            // A blank code returns the "unknown" label, but a non-blank code missing from the
            // dictionary still throws.
            if (string.IsNullOrWhiteSpace(this.ANRT_CDE))
            {
                return AppResources.LabelUnknown;
            }
            return Constant.TypeRacial()[ANRT_CDE];
        }

        /// <summary>
        /// Transforme l'animal en melreza
        /// </summary>
        internal MelrezaEntity ToMelreza()
        {
            MelrezaEntity melrezaEntity = new MelrezaEntity();
            // The animal's reference number becomes the cattle Id, so REF_NBR must be set before
            // conversion.
            melrezaEntity.Id = this.REF_NBR;
            melrezaEntity.TypeRacial = this.ANRT_CDE;
            melrezaEntity.Sexe = this.GNDR_CDE;
            melrezaEntity.Robe = this.HRTP_CDE;
            melrezaEntity.DateNaissance = this.BTH_DTE;
            melrezaEntity.NumeroBoucleMere = this.ANML_REF_NBR_MHR;
            melrezaEntity.NumeroBoucleMereGenetique = this.ANML_REF_NBR_MHR_GTC;
            // An unset death date is carried over as DateTime's default value.
            melrezaEntity.DateDeces = this.DTH_DTE;
            return melrezaEntity;
        }
    }
}
