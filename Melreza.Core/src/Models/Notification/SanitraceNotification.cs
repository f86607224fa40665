using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using static SyneRex.CoreShared.Common.Enum.Enumerator;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Models.Notification.SubEntity;
using SQLite;
using Melreza.Core.Localisation;

namespace Melreza.Core.Models.Notification
{
    /// <summary>
    /// Base class for all notifications: it fills in defaults and provides the XML serialization
    /// and the text shown in lists.
    /// </summary>
    public abstract class SanitraceNotification : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region properties
        /// <summary>
        /// Id en base de données (SQLite)
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; }
        /// <summary>
        /// Date de création de la notification
        /// </summary>
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Statut de la notification
        /// </summary>
        [XmlIgnore]
        public NotificationStatus NotificationStatus { get; set; }
        /// <summary>
        /// Numéro de l'opérateur concerné par la création de la notification
        /// </summary>
        [XmlIgnore]
        public string OperateurNumber { get; set; }
        /// <summary>
        /// Type de notification initie (exemple BOUTH, ARBTH, FSI, FCI, ...)
        /// </summary>
        public string NOTP_CDE { get; set; }
        /// <summary>
        /// Type d'opération sur la notification initié (exemple ARV, MOD, EFF, ...)
        /// </summary>
        public string NOKD_CDE { get; set; }
        /// <summary>
        /// Date de l'occurence de la notification
        /// </summary>
        public DateTime OCR_DTE { get; set; }
        /// <summary>
        /// Date de la réception de la notification
        /// </summary>
        public DateTime RCV_DTE { get; set; }
        /// <summary>
        /// Type de l'animal dans la notification
        /// </summary>
        public string ANTP_CDE { get; set; }
        /// <summary>
        /// Type de l'espece (Melreza, Bubalin)
        /// </summary>
        public string ANSB_CDE { get; set; }
        /// <summary>
        /// Nombre d'animaux dans la sortie/naissance
        /// </summary>
        public int ANM_CNT { get; set; }
        /// <summary>
        /// Code de l'agent derrière l'execution de la notification
        /// </summary>
        public string ANCO_CDE { get; set; }
        /// <summary>
        /// Date de déchargement des animaux après transport
        /// </summary>
        [XmlIgnore]
        public DateTime UNL_DTE { get; set; }
        /// <summary>
        /// Plaque d'immatriculation du véhicule utilisé dans le transport des animaux
        /// </summary>
        public string LIC_PLT { get; set; }
        /// <summary>
        /// Type du véhicule utilisé dans le transport des animaux
        /// </summary>
        public string TASB_CDE { get; set; }
        /// <summary>
        /// Booleen pour demande de récupération des erreurs ou non
        /// </summary>
        [XmlIgnore]
        public int RETURN_ALL_ANOMALIES { get; set; }

        /// <summary>
        /// L'identifiant de la notification sanitel
        /// </summary>
        public string REF_NBR { get; set; }
        /// <summary>
        /// N° de document
        /// </summary>
        public string DOC_NBR { get; set; }
        /// <summary>
        /// Commentaire de la notification
        /// </summary>
        public string CMN { get; set; }
        /// <summary>
        /// Référence externe de la notification
        /// </summary>
        public string EXT_REF_NBR { get; set; }
        /// <summary>
        /// Référence CRF de la notification
        /// </summary>
        public string CRF_NBR { get; set; }
        /// <summary>
        /// Habituellement le pays d'où provient le melreza
        /// </summary>
        public string CTRY_CDE_FRM { get; set; }
        /// <summary>
        /// Habituellement le pays d'où ve le melreza
        /// </summary>
        public string CTRY_CDE_TO { get; set; }

        /// <summary>
        /// Liste des abonnés de la notifcation (Producteur, TD_EXP_IMP, ACH)
        /// </summary>
        [Ignore] 
        public List<Party> PartyList { get; set; }
        /// <summary>
        /// Liste des lieux de départ et de destination d'une notifcation
        /// </summary>
        [Ignore] 
        public List<Facility> FacilityList { get; set; }
        /// <summary>
        /// Liste des animaux sur lequel porte la notification
        /// </summary>
        [Ignore]
        public List<Animal> AnimalList { get; set; }
        /// <summary>
        /// Liste des erreurs associés à la notification (format xml) lors d'un échec d'exécution d'une notification par le sanitrace
        /// </summary>
        [XmlIgnore]
        [Ignore]
        public List<MessageSanitrace> MessageList { get; set; }

        /// <summary>
        /// Liste des données compémentaires de la notification (ancienneté disparition, etc...)
        /// </summary>
        [Ignore]
        public List<ComplementaryDataEntity> ComplementaryDataList { get; set; }
        /// <summary>
        /// Un commentaire en plus du coté de l'Androïde
        /// </summary>
        public string Signataire { get; set; }
        /// <summary>
        /// Le numéro opérateur du donneur d'ordre. (Ce n'est pas celui de l'ICA, mais plutôt, celui du vétérinaire qui a créer la notification)
        /// </summary>
        [XmlIgnore]
        public string DonneurOrdre_NumeroOperateur { get; set; }
        /// <summary>
        /// Le nom complet (Ex : Mr Pierre Dupont ou Société XYZ)
        /// </summary>
        [XmlIgnore]
        public string DonneurOrdre_Nom { get; set; }
        /// <summary>
        /// Le type la notification cf Constant.cs/NotificationTypeEntity
        /// </summary>
        public NotificationType NotificationType { get; set; }

        /// <summary>
        /// Le preneur multiple dans le cas d'un ICA multiple
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public FavoriEntity Preneur { get; set; }

        /// <summary>
        /// Le document xml est conservé pour l'interrogé au cas ou
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public CeriseXmlStatusEntity CeriseXmlStatus { get; set; }
        #endregion
        /// <summary>
        /// All lists are created non-null, and REF_NBR keeps a placeholder until the service
        /// assigns the real reference.
        /// </summary>
        public SanitraceNotification() : base()
        {
            Id = System.Guid.NewGuid();
            PartyList = new List<Party>();
            FacilityList = new List<Facility>();
            AnimalList = new List<Animal>();
            ComplementaryDataList = new List<ComplementaryDataEntity>();
            MessageList = new List<MessageSanitrace>();
            Preneur = new FavoriEntity();
            // A null here is what GenerateSecondLineString checks for before reading the Sanitel
            // id.
            CeriseXmlStatus = null;
            //Valeur par défaut          
            NotificationStatus = NotificationStatus.Waiting;
            // This exact placeholder string is compared against in GenerateSecondLineString to
            // tell whether a reference has been assigned.
            REF_NBR = "GetSanitraceIdFromLocalDb";
            ANTP_CDE = "BOV";
            NotificationType = NotificationType.None;
            // Set from the base class's When, so the creation date matches that timestamp.
            CreationDate = base.When;
        }

        /// <summary>
        /// Méthode retournant la date sous le format cultue actif
        /// </summary>
        /// <returns>La date</returns>
        internal string GenrateFirstLineString()
        {
            // Formats When, not CreationDate.
            return this.When.ToString("dd-MMMM-yyyy HH:mm", AppResources.Culture) ?? "";
        }
        /// <summary>
        /// Méthode retournant la référence sanitel de la notification si celle si a bien été attribué
        /// sinon le status en chaine de caractère
        /// </summary>
        /// <returns>La référence sanitel ou le status en chaine de caratères</returns>
        internal string GenerateSecondLineString()
        {
            // The reference is shown only when it is real and the status is Sent; in every other
            // case the status text is shown.
            if (this.REF_NBR != "GetSanitraceIdFromLocalDb" && this.NotificationStatus == NotificationStatus.Sent)
            {
                string finalString = AppResources.MenuOperation + " " + this.REF_NBR;
                // The Sanitel id is added on a second line only when an XML status object exists
                // and carries a non-blank id.
                if(this.CeriseXmlStatus != null && !string.IsNullOrWhiteSpace(this.CeriseXmlStatus.SanitelId))
                {
                    finalString += "\n" + AppResources.LabelOperationSanitel + " " + this.CeriseXmlStatus.SanitelId;
                }
                return finalString;
            }
            return this.GetNotificationStatusString();
        }


        /// <summary>
        /// Serialisation de la classe en XML
        /// </summary>
        /// <remarks> Serialise les classes enfants également </remarks>
        /// <returns></returns>
        public string ToXML()
        {
            // The stream is created outside the using block, but the writer disposes it at the end
            // of that block.
            var memoryStream = new System.IO.MemoryStream();
            using (var writer = new System.IO.StreamWriter(memoryStream))
            {
                // The root element is renamed to the runtime type's name, e.g.
                // "FoodChainNotification", so a subclass is written under its own name.
                var overrides = new XmlAttributeOverrides();
                var attributes = new XmlAttributes();
                var type = this.GetType();

                // XmlRootAttribute represents XmlRoot Attribute.
                attributes.XmlRoot = new XmlRootAttribute(this.GetType().Name);

                //Update the XmlAttributeOverride() with the type and XmlAttributes as parameter.
                overrides.Add(type, attributes);

                // Serializes the  type of this object.
                XmlSerializer serializer = new XmlSerializer(type, overrides);
                // Writes straight to the stream; the writer itself is never written to.
                serializer.Serialize(memoryStream, this);
                // Must read before the using block ends, because disposing the writer closes the
                // stream.
                return ToString(memoryStream);
            }
        }


        /// <summary>
        /// Transforme un memory stream en string
        /// </summary>
        /// <param name="s">le stream</param>
        /// <returns>la stream en string</returns>
        public string ToString(System.IO.Stream s)
        {
            // The position is reset to the start, otherwise the read begins after the serialized
            // data and returns an empty string.
            s.Position = 0;
            // Disposing the reader also closes the stream that was passed in.
            using (System.IO.StreamReader reader = new System.IO.StreamReader(s, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Retourne les status en String suivant ceux de la base
        /// </summary>
        /// <returns>La traduction</returns>
        public string GetNotificationStatusString()
        {
            switch (NotificationStatus)
            {
                case NotificationStatus.Waiting:
                    return AppResources.LabelWait;
                case NotificationStatus.Unknown:
                    return AppResources.LabelUnknown;
                case NotificationStatus.Sent:
                    return AppResources.LabelSent;
                case NotificationStatus.NotSend:
                    // Throws if MessageList is null, for example after the copy constructor in
                    // FoodChainNotification.
                    string appendMessage = "";
                    // Only the first message is added to the text; the count still covers all of
                    // them, e.g. "3 errors :\n<first message>".
                    if (MessageList.Count > 0)
                    {
                        appendMessage = $" :\n{MessageList[0].Description}";
                    }
                    return $"{MessageList.Count} {AppResources.GenericError}{appendMessage}";
            }
            // Any other enum value falls back to the "unknown" label.
            return AppResources.LabelUnknown;
        }
    }
}
