using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using static SyneRex.CoreShared.Common.Enum.Enumerator;
using Melreza.Core.Models.Notification.SubEntity;
using SQLite;

namespace Melreza.Core.Models.Notification
{
    /// <summary>
    /// Représente une notification d'un animal (naissance ou sortie de melreza)
    /// </summary>
    [Table("AnimalNotification")]
    public class AnimalNotification : SanitraceNotification
    {
        #region Properties

        /// <summary>
        /// Est ce la naissance d'un mort né ou d'un melreza né normalement
        /// </summary>
        public TypeNaissance TypeNaissance { get; set; }
        /// <summary>
        /// Première validation réussis ?
        /// </summary>
        [XmlIgnore]
        public bool HasFirstValidationSucceed { get; set; }
        /// <summary>
        /// Est ce que la notification est valide ou pas
        /// </summary>
        [XmlIgnore]
        public bool IsValid { get; set; }

        /// <summary>
        /// Nombre de velages
        /// </summary>
        [XmlIgnore]
        public int Nombre_de_velage { get; set; }

        /// <summary>
        /// Age du melreza à sa mort
        /// </summary>
        [XmlIgnore]
        public string Age_disparition { get; set; }

        /// <summary>
        /// Race du melreza
        /// </summary>
        [XmlIgnore]
        public string Race { get; set; }
        /// <summary>
        /// Cause de la disparition du melreza (mort)
        /// </summary>
        [XmlIgnore]
        public string Cause_disparition { get; set; }

        /// <summary>
        /// Inscription a la bibliotèque
        /// </summary>
        [XmlIgnore]
        public bool InscriptionBiotheque { get; set; }

        /// <summary>
        /// Mère au ventre est en état d'achat récent
        /// </summary>
        public bool IsMumAnAchatRecent { get; set; }

        #endregion

        /// <summary>
        /// Constructeur
        /// </summary>
        public AnimalNotification() : base() {
            // A new notification defaults to a birth: type ARBTH, kind ARV, with occurrence and
            // reception both set to now.
            NotificationType = SyneRex.CoreShared.Common.Enum.Enumerator.NotificationType.Naissance;
            NOTP_CDE = "ARBTH";
            NOKD_CDE = "ARV";
            RCV_DTE = DateTime.Now;
            // Copied from RCV_DTE so that both dates are exactly the same moment, not two slightly
            // different calls to Now.
            OCR_DTE = RCV_DTE;

            // Replaces the empty list from the base constructor with exactly one animal, marked
            // "URG" / "NRM".
            AnimalList = new List<Animal>() { new Animal() { PPPU_CDE = "URG", ANCP_CDE = "NRM" } };
        }
    }
}
