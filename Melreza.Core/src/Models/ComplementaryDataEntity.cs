/*
 * Holds the extra details captured for one animal under a notification, stored as a row in the
 * ComplementaryDataEntity table, and decides whether enough of them are filled in.
 * AreCompletedFromNaissance checks a birth record: the shared fields first, then the set required
 * by the birth type. AreCompletedFromSortie checks an exit record: the weight fields first, then
 * the one reason field required by the notification type. Most values are free strings, so the
 * numeric checks parse them with int.TryParse and reject anything that is not a positive whole
 * number.
 */
using System;
using System.ComponentModel;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("ComplementaryDataEntity")]
    public class ComplementaryDataEntity : BaseEntity, IHasPrimaryKey<Guid>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies every field shallowly, including NotificationId, then gives the copy a fresh Id
        /// so it can be inserted as a separate row without a primary-key clash.
        /// </summary>
        internal ComplementaryDataEntity Clone()
        {
            var o = this.MemberwiseClone() as ComplementaryDataEntity;
            o.Id = System.Guid.NewGuid();
            return o;
        }

        [PrimaryKey]
        public Guid Id { get; set; }

        public Guid NotificationId { get; set; }

        //_Commun
        public string NumeroBoucle { get; set; }
        public Enumerator.NotificationType TypeDeNotification { get; set; }

        /***********************************
		 * Naissance
		 * ********************************/
        public Enumerator.TypeNaissance TypeNaissance { get; set; }
        public string Poids { get; set; }
        public string TypePoids { get; set; }
        public string CategoriePoids { get; set; }
        public string MotifVente { get; set; }
        public string MotifAbattage { get; set; }
        public string CauseDisparition { get; set; }
        public string Mortalite { get; set; }
        public double Prix { get; set; }
        public string Race { get; set; }
        public bool InscriptionHB { get; set; }
        public string NombreDeVelage { get; set; }


        public string TypeVelage { get; set; }
        public string Nom { get; set; }
        public string Ossature { get; set; }
        public string Format { get; set; }
        public string PerimThoracique { get; set; }
        public string Defaut { get; set; }
        public string VeauPis { get; set; }
        public string Conformation { get; set; }
        public string AptitudeABoire { get; set; }
        public string Presentation { get; set; }
        public string Vitalite { get; set; }
        public string AgeDisparition { get; set; }

        public string ColostrumOrigine { get; set; }
        public string ColostrumTauxIgG { get; set; }
        public string ColostrumConservation { get; set; }
        public string ColostrumDelai { get; set; }
        public string ColostrumQuantite { get; set; }
        public string ColostrumCommentaire { get; set; }

        public Enumerator.MelrezaOriginPere OriginePere { get; set; }

        public string NumeroPere { get; set; }
        public string NomPere { get; set; }

        /// <summary>
        /// Each new instance gets its own random Id; when SQLite-net reads a row it overwrites this
        /// with the stored key.
        /// </summary>
        public ComplementaryDataEntity()
        {
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Returns true only when the common fields pass and then the fields for TypeNaissance
        /// pass; Mortinatalité and Avortement share the same check, and any other birth type yields
        /// false.
        /// </summary>
        public bool AreCompletedFromNaissance()
        {
            if (AreCommonCompleted())
            {
                switch (TypeNaissance)
                {
                    case Enumerator.TypeNaissance.Normal:
                        return AreNormalCompleted();
                    case Enumerator.TypeNaissance.Mortinatalité:
                        return AreDeadCompleted();
                    case Enumerator.TypeNaissance.Avortement:
                        return AreDeadCompleted();
                    default:
                        return false;
                }
            }

            return false;
        }

        private bool AreNormalCompleted()
        {
            int tmp;
            // Poids must parse as a whole number above zero: "42" passes, while "0", "-3", "42.5"
            // or an empty string fail, and every descriptive field must hold non-blank text.
            return (!string.IsNullOrWhiteSpace(TypeVelage)
                    && int.TryParse(Poids, out tmp)
                    && tmp > 0
                    && !string.IsNullOrWhiteSpace(Format)
                    && !string.IsNullOrWhiteSpace(Ossature)
                    && !string.IsNullOrWhiteSpace(Vitalite)
                    && !string.IsNullOrWhiteSpace(Presentation)
                    && !string.IsNullOrWhiteSpace(AptitudeABoire)
                    && !string.IsNullOrWhiteSpace(Conformation)
                    && !string.IsNullOrWhiteSpace(VeauPis)
            );
        }

        private bool AreCommonCompleted()
        {
            int tmp;
            // NombreDeVelage follows the same rule as Poids, so "1" passes and "0" or "abc" fail,
            // and Race must also be non-blank.
            return (int.TryParse(NombreDeVelage, out tmp) && tmp > 0 && !string.IsNullOrWhiteSpace(Race));
        }

        private bool AreDeadCompleted()
        {
            // Only the age and the mortality entry are required for a dead or aborted calf; weight
            // and the other descriptors are not checked.
            return (!string.IsNullOrWhiteSpace(AgeDisparition) && !string.IsNullOrWhiteSpace(Mortalite));
        }

        public bool AreCompletedFromSortie()
        {
            int tmp;
            // The weight block is checked before the type, so a missing TypePoids or
            // CategoriePoids yields false whatever the notification type.
            if (int.TryParse(Poids, out tmp) && tmp > 0 && !string.IsNullOrWhiteSpace(TypePoids) &&
                !string.IsNullOrWhiteSpace(CategoriePoids))
            {
                switch (TypeDeNotification)
                {
                    case Enumerator.NotificationType.None:
                        return false;
                    case Enumerator.NotificationType.SortieParVente:
                        return !string.IsNullOrWhiteSpace(MotifVente);
                    case Enumerator.NotificationType.SortieParMortalite:
                        return !string.IsNullOrWhiteSpace(Mortalite);
                    case Enumerator.NotificationType.SortieParAbattage:
                        return !string.IsNullOrWhiteSpace(MotifAbattage);
                    // Temporary cession requires MotifVente, the same reason field as a sale.
                    case Enumerator.NotificationType.SortieParCessionTemporaire:
                        return !string.IsNullOrWhiteSpace(MotifVente);
                    default:
                        return false;
                }
            }

            return false;
        }
    }
}
