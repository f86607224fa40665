using System;
using System.Xml.Serialization;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common.Enum;
using Newtonsoft.Json;
using SQLite;

namespace SyneRex.CoreShared.Models
{
    /// <summary>
    /// A user stored in SQLite and exchanged as JSON and XML. The SQLite key is Numero_Operateur,
    /// not Id.
    /// </summary>
    [Table("UserEntity")]
    [XmlRoot("UserEntity")]
    public class UserEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        /// <summary>
        /// Id is a new Guid generated locally for each instance. It is never sent as JSON or XML,
        /// so it is not stable across reloads unless it is stored.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Guid Id { get; set; }

        /// <summary>
        /// The JSON "id" field maps here, not to Id.
        /// </summary>
        [JsonProperty("id")]
        public int? CeriseId { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string Name { get; set; }

        public string Forname { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The JSON "login" field maps to Username, while Login itself keeps its own property name.
        /// </summary>
        [JsonProperty("login")]
        public string Username { get; set; }

        public string Token { get; set; }

        public string IsCurrentUser { get; set; }

        public bool IsDemo { get; set; }

        /// <summary>
        /// Acts as the SQLite primary key, so two users with the same operator number overwrite
        /// each other.
        /// </summary>
        [PrimaryKey,JsonProperty("Numero_Operateur")]
        public string Numero_Operateur { get; set; }

        /// <summary>
        /// Flag pour savoir si c'est un utilisateur de test
        /// </summary>
        [JsonProperty("is_test_user")]
        public bool IsTestUser { get; set; }
        
        /// <summary>
        /// Compteur d'opérations pour chaque utilisateur
        /// </summary>
        public int OperationCounter { get; set; }
        
        /// <summary>
        /// Langue de l'opérateur
        /// Valeurs possibles :
        /// - FR
        /// - NL
        /// - DE
        /// - EN 
        /// </summary>
        [JsonProperty("language")]
        public string Langue { get; set; }
        
        /// <summary>
        /// Langue de préférence de l'utilisateur
        /// Valeurs possibles :
        /// - FR
        /// - NL
        /// - DE
        /// - EN 
        /// </summary>
        [JsonProperty("preferred_language")]
        public string PreferedLangue { get; set; }

        public string DefaultTransporter { get; set; }

        public string LicencePlate { get; set; }

        [XmlIgnore]
        public string ApiAdresse { get; set; }

        [XmlIgnore]
        public string ApiAdresseBackup { get; set; }

        /// <summary>
        /// The user type is read and written through FlagConverter.
        /// </summary>
        [JsonProperty("user_type")]
        [JsonConverter(typeof(FlagConverter))]
        public Enumerator.UserType UserType { get; set; }

        /// <summary>
        /// Suscription to Clean Alert mail
        /// </summary>
        public bool HasSubscribeToMailAlertNettoyage { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Méthode de contact
        /// </summary>
        public string PreferedEmail { get; set; }

        public DateTime LastConnectionRequest { get; set; }

        public bool IsSyncActivated { get; set; }

        public bool WantsComplementaryScreen { get; set; }

        public DateTime LastFullSync { get; set; }

        public bool ReSync { get; set; }

        [JsonProperty("is_first_run")]
        public bool FirstRun { get; set; }

        public bool ShowProgressBar { get; set; }
        
        public string AndroidCurrentVersion { get; set; }
        public string AndroidUpdateDescription { get; set; }
        public string IOScurrentVersion { get; set; }
        public string IOSUpdateDescription { get; set; }
        
        public string Affiliation { get; set; }

        public UserEntity() 
        {
            // Each construction assigns a fresh Guid, including when a user is deserialized.
            Id = Guid.NewGuid();
        }

        public string DescribeYourself()
        {
            // Gives a single space between the parts, and a null part becomes empty, for example "
            // Dupont".
            return Name + " " + Forname;
        }

        /// <summary>
        /// On mappe les valeurs venant du serveur pour la langue
        /// </summary>
        public string ComprehensiveLangue()
        {
            // The preferred language, when it is not blank, overrides the operator's language.
            var langue = Langue;

            if (!string.IsNullOrWhiteSpace(PreferedLangue))
            {
                langue = PreferedLangue;
            }

            // The match is case-sensitive, so "fr" or null gives "unknown".
            switch (langue)
            {
                case "FR":
                    return "francais";
                case "NL":
                    return "nederlands";
                case "DE":
                    return "deutsche";
                case "EN":
                    return "english";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Cette fonction permet de retourner le nom entier du type de l'utilisateur en cours
        /// </summary>
        /// <returns>Nom entier du type de l'utilisateur</returns>
        public string ComprehensiveUserType()
        {
            // Looks up the name by the enum's ToString text. For a combination of flags, this text
            // is comma-separated.
            return Constant.UserType(UserType.ToString());
        }
    }
}
