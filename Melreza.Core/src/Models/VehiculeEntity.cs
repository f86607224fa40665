using System;
using SyneRex.CoreShared.Models;
using static SyneRex.CoreShared.Common.Enum.Enumerator;
using SQLite;
using Melreza.Core.Localisation;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Représente un véhicule relié à un opérateur
    /// </summary>
    [Table("VehiculeEntity")]
    public class VehiculeEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        /// <summary>
        /// Primary key de la classe
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; }
        /// <summary>
        /// Numéro opérateur attribué au singleton de Operateur (donc le notre)
        /// </summary>
        public string User_NumeroOperateur { get; set; }
        /// <summary>
        /// Numéro d'immatriculation du véhicule ( unique )
        /// </summary>
        [Unique]
        public string LicencePlate { get; set; }
        /// <summary>
        /// Numéro d'opération sanitel donc 10 si lavé à l'eau et 5 si lavé avec spray
        /// </summary>
        public int Sanitel_OperationId { get; set; }
        /// <summary>
        /// Date du dernier nettoyage du véhicule
        /// </summary>
        public DateTime DateDernierNettoyage { get; set; }
        /// <summary>
        /// Date de la dernière utilisation du véhicule
        /// </summary>
        public DateTime DateDerniereUtilisation { get; set; }
        /// <summary>
        /// Type de produit de nettoyage. Equivalent en Sanitel Id opération 10 pour eau, 5 pour Spray
        /// </summary>
        public string Disinfectant { get; set; }
        /// <summary>
        /// Lieu ou produit et lavé. Il est possible de laver les véhicules à un endroit que l'on peut prédéfinir pour sanitel
        /// </summary>
        public string Location { get; set; }
        #endregion
        /// <summary>
        /// Véhicule non sain si pas nettoyé ou utilisé depuis son dernier nettoyage
        /// </summary>
        /// <returns>NotificationStatus.NotSend si non sain</returns>
        internal NotificationStatus IsNotSain()
        {
            // An unset cleaning date (default) or a use recorded after the last cleaning both make
            // the vehicle not clean.
            if (this.DateDernierNettoyage == default ||  this.DateDernierNettoyage < this.DateDerniereUtilisation)
            {
                // The notification status enum is reused here as a clean or not clean result:
                // NotSend means not clean.
                return NotificationStatus.NotSend;
            }
            // Reached only when a cleaning date exists and is not earlier than the last use; equal
            // dates count as clean.
            return NotificationStatus.Sent;
        }

        /// <summary>
        /// Méthode permettant d'avoir une date de dérnier nettoyage de manière parlante. L'heure
        /// et la date sont plus parlante pour l'utilisateur
        /// </summary>
        /// <returns>date comprehensive sous formattage </returns>
        public string ComprehensiveDateDernierNettoyage()
        {
            // An unset date shows the "never" label instead of year 0001; otherwise it is
            // formatted in the app's current culture, e.g. "08-novembre-2016 14:30".
            return (this.DateDernierNettoyage == default ? AppResources.LabelNever : this.DateDernierNettoyage.ToString("dd-MMMM-yyyy HH:mm", AppResources.Culture));  
        }
    }
}
