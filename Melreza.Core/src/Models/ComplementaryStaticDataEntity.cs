/*
 * A row in ComplementaryStaticDataEntity, keyed by a string Id, that groups the lookup lists the
 * complementary-data fields draw from. Every list is marked [Ignore], so SQLite-net stores only
 * the Id, and each list must be filled outside this class after a row is loaded.
 */
using System.Collections.Generic;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models.ComplementaryStaticData;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("ComplementaryStaticDataEntity")]
    public class ComplementaryStaticDataEntity : BaseEntity, IHasPrimaryKey<string>
    {
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// The lists down to VitaliteList are named with a List suffix; those from TypeDeVelage on
        /// are named after their element type, so search for both patterns when adding one.
        /// </summary>
        [Ignore]
        public List<AgeDisparition> AgeDisparitionList { get; set; }

        [Ignore]
        public List<AptitudeBoire> AptitudeBoireList { get; set; }

        [Ignore]
        public List<CategoriePoids> CategoriePoidsList { get; set; }

        [Ignore]
        public List<ConformationViande> ConformationViandeList { get; set; }

        [Ignore]
        public List<Defaut> DefautList { get; set; }

        [Ignore]
        public List<FormatLaitier> FormatLaitierList { get; set; }

        [Ignore]
        public List<Mortalite> MortaliteList { get; set; }

        [Ignore]
        public List<MotifAbattage> MotifAbattageList { get; set; }

        [Ignore]
        public List<MotifVente> MotifVenteList { get; set; }

        [Ignore]
        public List<Ossature> OssatureList { get; set; }

        [Ignore]
        public List<Presentation> PresentationList { get; set; }

        /// <summary>
        /// Race is written with its full namespace, so this list holds the
        /// SyneRex.CoreShared.Models type even though the ComplementaryStaticData namespace is also
        /// imported.
        /// </summary>
        [Ignore]
        public List<SyneRex.CoreShared.Models.Race> RaceList { get; set; }

        [Ignore]
        public List<TypePoids> TypePoidsList { get; set; }

        [Ignore]
        public List<VeauxPis> VeauxPisList { get; set; }

        [Ignore]
        public List<Velage> VelageList { get; set; }

        [Ignore]
        public List<Vitalite> VitaliteList { get; set; }


        [Ignore]
        public List<TypeDeVelage> TypeDeVelage { get; set; }

        [Ignore]
        public List<ColostrumOrigin> ColostrumOrigin { get; set; }

        [Ignore]
        public List<ColostrumTauxIgg> ColostrumTauxIgg { get; set; }

        [Ignore]
        public List<ColostrumConservation> ColostrumConservation { get; set; }

        [Ignore]
        public List<ColostrumDelay> ColostrumDelay { get; set; }

        [Ignore]
        public List<ColostrumQuantite> ColostrumQuantite { get; set; }

        [Ignore]
        public List<ColostrumCommentaire> ColostrumCommentaire { get; set; }

        /// <summary>
        /// Leaves Id and every list null; callers must assign them before use.
        /// </summary>
        public ComplementaryStaticDataEntity()
        {
        }
    }
}
