/*
 * SQLite row of static reference data keyed by the string Id, with Nom, TextFr and TextDe; the
 * two-argument constructor fills only Id and Nom.
 */
using SyneRex.CoreShared.Localisation;
using SQLite;

namespace SyneRex.CoreShared.Models
{
    public class Race : BaseEntity, IHasPrimaryKey<string>, IStaticDataEntity
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string Nom { get; set; }

        public string TextFr { get; set; }
        public string TextDe { get; set; }

        public Race()
        {
        }

        public Race( string id , string nom)
        {
            Id = id;
            Nom = nom;
        }
    }
}
