/*
 * Weight and exit details for one tag under a notification, stored in ICAEntity; here Poids and
 * Prix are integers, so IsComplete compares Poids directly.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("ICAEntity")]
    public class ICAEntity : BaseEntity, IHasPrimaryKey<Guid>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The key is left out of XML, and the constructor sets nothing, so an instance built from
        /// XML keeps Guid.Empty until it is assigned.
        /// </summary>
        [XmlIgnore]
        [PrimaryKey]
        public Guid Id { get; set; }

        public Guid NotificationId { get; set; }

        //_Commun
        public string NumeroBoucle { get; set; }

        //_SpecifiqueSortie
        public int Poids { get; set; }

        public string TypePoids { get; set; }
        public string CategoriePoid { get; set; }
        public string MotifVente { get; set; }
        public string MotifAbattage { get; set; }
        public string CauseDisparition { get; set; }
        public int Prix { get; set; }

        public ICAEntity()
        {
        }

        /// <summary>
        /// True only when Poids is above zero and both TypePoids and CategoriePoid are non-blank;
        /// Poids 0, its default, always gives false.
        /// </summary>
        public bool IsComplete()
        {
            if (Poids > 0 && !string.IsNullOrWhiteSpace(TypePoids) && !string.IsNullOrWhiteSpace(CategoriePoid))
                return true;

            return false;
        }
    }
}
