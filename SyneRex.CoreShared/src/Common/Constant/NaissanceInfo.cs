/*
 * Fixed French label lists for birth and calf records, plus a code-to-name table of breeds. The
 * fields are readonly, which stops reassignment but not changes to the array elements or list
 * items. Any code that stores a position rather than the text depends on the order of entries.
 */
using System.Collections.Generic;

using SyneRex.CoreShared.Models;

namespace SyneRex.CoreShared.Common.Constant
{
    public static class NaissanceInfo
    {
        /// <summary>
        /// Five calving-type labels.
        /// </summary>
        public static readonly string[] typeDeVelage = { "Traction", "Forte traction", "Césarienne", "Sans aide", "Embryotomie" };
        /// <summary>
        /// Three size labels.
        /// </summary>
        public static readonly string[] format = { "grand", "normal", "petit" };
        /// <summary>
        /// Three bone-structure labels, thin to thick.
        /// </summary>
        public static readonly string[] osature = { "Fine", "Normal", "Epaisse" };
        /// <summary>
        /// Four labels, starting with "Inconnu" and then rising age bands.
        /// </summary>
        public static readonly string[] AgeAvorton = { "Inconnu", "Moins de 4 mois", "4 à 6 mois", "+ de 7 mois" };
        /// <summary>
        /// Four presentation labels, ending with "Autre" and "Non vu" for cases that do not fit or
        /// were not seen.
        /// </summary>
        public static readonly string[] Presentation = { "Normale (antérieur)", "Cul devant (postérieur)", "Autre", "Non vu" };
        /// <summary>
        /// Three labels ordered from poorest to best.
        /// </summary>
        public static readonly string[] AptitudeABoire = { "Mauvaise", "Faible", "Bonne" };
        /// <summary>
        /// Nine labels forming a graded scale, with a "+" variant between most steps, from
        /// "Viandeux médiocre" up to "Hyper-Viandeux". Their order carries the ranking.
        /// </summary>
        public static readonly string[] Conformation = { "Viandeux médiocre", "Viandeux médiocre +", "Viandeux", "Viandeux +", "Bon viandeux", "Bon viandeux +", "Très bon viandeux", "Très bon viandeux +", "Hyper-Viandeux" };
        /// <summary>
        /// Three answers: "Oui", or one of two reasons for "Non".
        /// </summary>
        public static readonly string[] VeauAuPis = { "Oui", "Non, mère tarie", "Non, mère traite" };
        /// <summary>
        /// Twenty cause labels, with "Autre" last as the catch-all.
        /// </summary>
        public static readonly string[] CauseDisparition = { "Accident", "Mort subite", "Problème respiratoire", "Maladie digestive", "Cardiaque", "Maladie nerveuse", "Dépérissement / maigre", "Gestation prolongée", "Avortement", "Manque de vitalité", "Elimination pour raison économique (ex: veau mâle laitier)", "Elimination IPI", "Free martin", "Spastique (électrique)", "Fente du palais", "Trouble de l'équilibre", "Hamartome", "Mauvaise conformation", "Malformation", "Autre" };
        /// <summary>
        /// Seven labels in chronological order, from before birth to six months.
        /// </summary>
        public static readonly string[] AgeDisparition = { "Avortement(av.150 j)", "Avant le vêlage", "Pendant le vêlage", "A 1 ou 2 jours", "De 3 à 15 jours", "De 16 à 30 jours", "De 1 à 6 mois" };

        /// <summary>
        /// Twenty-nine defect labels, several of them abbreviated. The trailing comma after the
        /// last entry does not add an empty element.
        /// </summary>
        public static readonly string[] Defauts =
        {
            "Nain", "Autre déf.des antér.", "Bouleture des antér.", "Genoux fléchis", "Arqué-bouleté antér.", "Long/bas jointé ant.", "Jarrets droits",
            "Jarrets coudés", "Autres déf. postér.", "P.S.G", "P.S.Q", "Langue lég. sortie", "Déviation Mach. Inf.", "Langue fort. sortie", "Déviat. clois.nasale",
            "Gueule de cochon", "Prognatisme", "Bouleture des postér", "Long/bas jointé post", "Défaut aplombs", "Contracture 4 membr.", "Long/bas jointé 4 me",
            "Veau cardiaque", "Queue abs. ou déviée", "Défaut croissance", "Anomalies testicules", "Veau sans poil", "Agressivité", "Trouble de la vision",
        };

        /// <summary>
        /// Thirteen coat-colour labels. Pairs such as "Rouge pie" and "Pie rouge" are distinct
        /// values that differ only in word order. The trailing comma adds no empty element.
        /// </summary>
        public static readonly string[] CouleurRobe =
        {
            "Rouge",
            "Rouge pie",
            "Pie rouge",
            "Blanc",
            "Pie bleu",
            "Bleu pie",
            "Pie noir",
            "Noir pie",
            "Noir",
            "Brun souris",
            "Brun clair",
            "Brun fonce",
            "Gris",
        };

        /// <summary>
        /// Each entry pairs a short code of two or three characters with a name. Entries are
        /// grouped as letter codes in alphabetical order, then numeric codes in ascending order,
        /// then the X-prefixed codes and ZZ. No code appears twice, but several names do, for
        /// example "Jersey" under "JE" and "07" and "Charolais" under "CH" and "08". A lookup by
        /// name can therefore match more than one entry. The list is built once and shared, and any
        /// caller can add or remove items.
        /// </summary>
        public static readonly List<Race> race = new List<Race>()
        {
        #region listeRaces

            new Race("AB", "Abondance"),
            new Race("AL", "Tyrol Grey"),
            new Race("AN", "Angus"),
            new Race("AU", "Aubrac"),
            new Race("AY", "Ayrshire"),
            new Race("BB", "Blanc Bleu Belge"),
            new Race("BD", "Blonde d'Aquitaine"),
            new Race("BF", "Buffle"),
            new Race("BIS", "Bison"),
            new Race("BM", "Beefmaster"),
            new Race("BN", "Brangus"),
            new Race("BO", "Braford"),
            new Race("BR", "Brahman"),
            new Race("BS", "Brown Swiss"),
            new Race("CA", "Chianina"),
            new Race("CH", "Charolais"),
            new Race("DR", "Dexter"),
            new Race("EWR", "Pie-rouge flandre orientale"),
            new Race("FLR", "Race rouge flandre occidentale"),
            new Race("GA", "Galloway"),
            new Race("GU", "Guernesey"),
            new Race("GV", "Gelbvieh"),
            new Race("HH", "Hereford à cornes"),
            new Race("HI", "Highland"),
            new Race("HO", "Holstein pie-noire"),
            new Race("HP", "Hereford sans cornes"),
            new Race("JE", "Jersey"),
            new Race("LM", "Limousin"),
            new Race("MA", "Rouge des prés"),
            new Race("MG", "Grise de Murray"),
            new Race("MO", "Montbéliarde"),
            new Race("MR", "Marchigiana"),
            new Race("NO", "Normande"),
            new Race("NR", "Rouge Norvège ****"),
            new Race("PI", "Piémontais"),
            new Race("PZ", "Pinzgauer"),
            new Race("RDB", "Holstein, rouge laitière"),
            new Race("RE", "Race pie-rouge européenne"),
            new Race("RN", "Romagnola"),
            new Race("RW", "Holstein pie-rouge"),
            new Race("SCT", "Speck"),
            new Race("SD", "South Devon"),
            new Race("SG", "Santa Gertrudis"),
            new Race("SH", "Shorthorn"),
            new Race("SL", "Salers"),
            new Race("SM", "Simmental"),
            new Race("SR", "Pie rouge suédoise"),
            new Race("SW", "Sahiwal"),
            new Race("TA", "Tarentaise"),
            new Race("WB", "Welsh Black"),
            new Race("00", "Croisement"),
            new Race("02", "Pie-Rouge Holstein"),
            new Race("03", "Rouge"),
            new Race("04", "Pie-Noir-Holstein"),
            new Race("05", "Blanc Rouge"),
            new Race("06", "Holstein"),
            new Race("07", "Jersey"),
            new Race("08", "Charolais"),
            new Race("09", "Limousin"),
            new Race("10", "Blonde d'Aquitaine"),
            new Race("16", "Red HF"),
            new Race("17", "Rouge amélioré"),
            new Race("20", "Ayrshire"),
            new Race("21", "Guernesey"),
            new Race("22", "Brown Swiss"),
            new Race("23", "Simmental"),
            new Race("24", "Gelbvieh"),
            new Race("25", "Pinzgauer"),
            new Race("26", "Hereford"),
            new Race("27", "Fleckvieh"),
            new Race("28", "Rouge Pie de l'Est"),
            new Race("29", "Glanvieh"),
            new Race("30", "Red Danish"),
            new Race("31", "Rouge Norvège"),
            new Race("32", "PR suédoise"),
            new Race("33", "Angler"),
            new Race("34", "Rouge des Flandres"),
            new Race("35", "Grauvieh"),
            new Race("40", "Montbéliarde"),
            new Race("41", "Rouge des prés"),
            new Race("42", "Armoricaine"),
            new Race("43", "Bretonne PN"),
            new Race("44", "Salers"),
            new Race("45", "Aubrac"),
            new Race("46", "Gasconne"),
            new Race("47", "Parthenaise"),
            new Race("48", "Garonnaise"),
            new Race("49", "Tarentaise"),
            new Race("50", "Normande"),
            new Race("51", "Abondance"),
            new Race("52", "Bazadaise"),
            new Race("53", "Vosgienne"),
            new Race("54", "Stabiliser"),
            new Race("61", "Rode Blaarkop"),
            new Race("62", "Zwarte Blaarkop"),
            new Race("63", "Asturiana de los val"),
            new Race("70", "Piémontais"),
            new Race("71", "Chianina"),
            new Race("72", "Romagnola"),
            new Race("73", "Marchigiana"),
            new Race("74", "Maremmana"),
            new Race("75", "Modenese"),
            new Race("76", "Groninger Blaarkop"),
            new Race("77", "Wagyu"),
            new Race("78", "Dexter"),
            new Race("80", "Dikbil (Roodbont)"),
            new Race("81", "Beefmaster"),
            new Race("82", "Mediterranean Buffal"),
            new Race("83", "Lakenvelder"),
            new Race("88", "Scottisch Highland"),
            new Race("89", "Galloway"),
            new Race("90", "Aberdeen Angus"),
            new Race("91", "Non vérifié"),
            new Race("95", "North Devon"),
            new Race("96", "South Devon"),
            new Race("97", "Welsh Black"),
            new Race("98", "Kerry"),
            new Race("99", "Hétérogène"),
            new Race("XL", "Race Lait"),
            new Race("XM", "Race Mixte"),
            new Race("XV", "Race Viande"),
            new Race("XX", "Inconnue"),
            new Race("ZZ", "Receveuse embryons")

            #endregion listeRaces
        };
    }
}
