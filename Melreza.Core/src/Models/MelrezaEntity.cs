using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Models;
using Melreza.Core.Localisation;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Bovine record. The ear number is the key, and it is written as NumeroBoucle in XML.
    /// </summary>
    [Table("MelrezaEntity")]
    public class MelrezaEntity : BaseEntity, IHasPrimaryKey<string>
    {
        /// <summary>
        /// Le numero du melreza
        /// </summary>
        [PrimaryKey]
        [XmlElement("NumeroBoucle")]
        public string Id { get; set; }
        /// <summary>
        /// BLA / BBB / PIE / ROU
        /// </summary>
        public string Robe { get; set; }
        /// <summary>
        /// SQLite Format
        /// </summary>
        public DateTime DateNaissance { get; set; }
        /// <summary>
        /// OLD / ROU / MIX / GD
        /// </summary>
        public string TypeRacial { get; set; }
        public string NumeroBoucleMere { get; set; }
        /// <summary>
        /// Serialised in JSON as NumeroTroupeau, to match the name used by the other entities.
        /// </summary>
        [JsonProperty("NumeroTroupeau")]
        public string NumeroDeTroupeau { get; set; }
        public string Sexe { get; set; }
        /// <summary>
        /// Permet au mais de determiner si un melreza velage regulerement
        /// <para>Se cale sur VelageEntity.DateVelage</para>
        /// </summary>
        public DateTime DerniereDateDeVelage { get; set; }

        /// <summary>
        /// Vel id
        /// </summary>
        public string LastVelageMelrezaConcerned { get; set; }

        /// <summary>
        /// Le numéro de version du passeport
        /// </summary>
        public int NumeroVersionPasseport { get; set; }

        public string Nom { get; set; }
        /// <summary>
        /// Contient le status melreza (Cert/Ibr etc ...)
        /// </summary>
        [Ignore]
        public StatusEntity Status { get; set; }
        /// <summary>
        /// Exclu/Negatif/Positif
        /// </summary>
        public string StatusBVD { get; set; }
        /// <summary>
        /// Point/BLOQUANT/Point
        /// </summary>
        public string StatusIBR { get; set; }
        /// <summary>
        /// Obsoléte, à terme il faudra faire sans 
        /// </summary>
        [Ignore]
        public int Prix { get; set; }
        /// <summary>
        /// Obsoléte, à terme il faudra faire sans
        /// </summary>
        [Ignore]
        public string NumeroEtablissement { get; set; }
        /// <summary>
        /// Appartient au troupeau ou non
        /// </summary>
        public bool Owned { get; set; }

        [Ignore]
        public int CheckDigit { get; set; }

        /// <summary>
        /// L'anomalie constaté durant le tag si il y en a
        /// </summary>
        public string Defaut { get; set; }

        internal string ComprehensiveDerniereDateDeVelage()
        {
            DateTime dateTime = this.DerniereDateDeVelage;
            // An unset date shows as the unknown label rather than year one.
            if (dateTime == default(DateTime))
            {
                return AppResources.LabelUnknown;
            }
            else
            {
                return dateTime.ToString("dd-MMMM-yyyy");
            }
        }


        /// <summary>
        /// Est ce que le melreza provient de notre exploitation ou a été acheter (YH01 = Achat)
        /// </summary>
        public Provenance Provenance { get; set; }
        /// <summary>
        /// QUelle lot inclut ce melreza
        /// </summary>
        public Guid Lot { get; set; }
        /// <summary>
        /// A ajouter lorsque le melreza sort du troupeau par mort/vente/autre
        /// </summary>
        public Guid Sortie { get; set; }
        /// <summary>
        /// Date du deces du melreza 
        /// </summary>
        public DateTime DateDeces { get; set; }
        /// <summary>
        /// Utiliser exclusivement si le melreza a été mis en genetique pour recherche
        /// </summary>
        public string NumeroBoucleMereGenetique { get; set; }
        /// <summary>
        /// Les bovins ne sont pas chargé par default puisque c'est lourd
        /// </summary>
        public bool IsLoaded { get; set; }

        public Guid TransportId { get; set; }

        /// <summary>
        /// Definit si c'est un fantome
        /// </summary>
        public bool IsGhost { get; set; }

        /// <summary>
        /// Doit être considéré comme une requete sql et non une donnée, true/false/null
        /// </summary>
        public bool? IsDoubleRetagInProgress { get; set; }

        public DateTime? LastRetag { get; set; }

        public string CodeRace { get; set; }
        public string Qualifie { get; set; }

        public bool IsQualifie
        {
            // Any non-empty qualification value counts as qualified.
            get => !string.IsNullOrEmpty(Qualifie);
        }

        [XmlIgnore]
        public string DisplayBirthdayAndAge
        {
            get => GetShortBirthAndAge();
            // The setter discards its value, so the binding can assign it without changing the
            // computed text.
            private set => _ = value;
        }
        [XmlIgnore]
        public string ImageSex
        {
            get => GetImageSexe();
            private set => _ = value;
        }

        /// <summary>
        /// New animals are owned by default. The status gets the Id at this point, which is still
        /// null for a parameterless build.
        /// </summary>
        public MelrezaEntity()
        {
            Status = new StatusEntity { Id = Id };
            Owned = true;
        }

        /// <summary>
        /// IBR statuses listed as blocking mark the animal as blocked.
        /// </summary>
        public bool IsBlocked() => Constant.IBR_Bloquant.Contains(StatusIBR);


        internal string GetImageSexe()
        {
            if (Sexe == "FEM")
            {
                return "cowfem.png";
            }

            return "cowmal.png";
        }

        /// <summary>
        /// These dictionary lookups throw KeyNotFoundException for codes not in the table, and
        /// ArgumentNullException for null codes.
        /// </summary>
        public string ComprehensiveRobe() => Constant.Robe()[Robe];

        public string ComprehensiveRace() => Constant.Race()[CodeRace];

        public string ComprehensiveSexe() => Constant.Sexe()[Sexe];

        /// <summary>
        /// Takes the text before the first space of the sex label as its symbol.
        /// </summary>
        public string SexeSymbol() => Constant.Sexe()[Sexe].Split(' ')[0];

        public string ComprehensiveTypeRacial()
        {
            if (string.IsNullOrWhiteSpace(TypeRacial))
            {
                return AppResources.LabelUnknown;
            }

            return Constant.TypeRacial()[TypeRacial];
        }

        /// <summary>
        /// Months are 30 days and years 365. Example: 45 days gives 1.5 months; 730 days gives 24.3
        /// months, above 23, so 2 years.
        /// </summary>
        public string GetAge()
        {
            var Age = (DateTime.Now - DateNaissance);
            var AgeYears = Math.Round(Age.TotalDays / 365, 1);
            var AgeDay = Age.TotalDays;
            var rep = Math.Round(AgeDay / 30, 1);
            if (rep < 1)
            {
                // Under about a month the age is shown in days, and anything of one day or less
                // shows as 1 day.
                return AgeDay <= 1 ? $"{1} {AppResources.LabelAgeJour}" : $"{Math.Round(AgeDay, 1)} {AppResources.LabelAgeJours}";
            }
            return rep > 23 ? AgeYears <= 1 ? $"{1} {AppResources.LabelAgeAn}" : $"{AgeYears} {AppResources.LabelAgeAns}" : $"{rep} {AppResources.LabelAgeMois}";

        }


        /// <summary>
        /// Affiche 19/07/19 (1 Ans)
        /// </summary>
        public string GetShortBirthAndAge()
        {
            return DateNaissance.Date.ToString("dd/MM/yy", System.Globalization.CultureInfo.InvariantCulture) + " (" + GetAge() + ")";
        }


        /// <param name="Qr">Le Qr code doit être un lien</param>
        public MelrezaEntity(string Qr)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Qr))
                {
                    #region TryParseDynamicLink
                    if (Qr.Contains("http://") || Qr.Contains("https://"))
                    {
                        Uri myUri = new Uri(Qr);
                        var nameQrCode = HttpUtility.ParseQueryString(myUri.Query).Get("sc");
                        var nar = HttpUtility.ParseQueryString(myUri.Query).Get("am");
                        // Rebuilds the animal number by dropping the character at index 2.
                        // Example: "BE012345678" becomes "BE12345678".
                        var sex = nar.Substring(3);
                        var nu = nar.Substring(0, 2);
                        nar = nu + sex;
                        var herd = HttpUtility.ParseQueryString(myUri.Query).Get("bc");
                        var qualifMerese = HttpUtility.ParseQueryString(myUri.Query).Get("dt");
                        var gender = HttpUtility.ParseQueryString(myUri.Query).Get("g");
                        var rt = HttpUtility.ParseQueryString(myUri.Query).Get("rt");
                        var rc = HttpUtility.ParseQueryString(myUri.Query).Get("rc");
                        var bulleMere = HttpUtility.ParseQueryString(myUri.Query).Get("mm");
                        var birthDay = HttpUtility.ParseQueryString(myUri.Query).Get("bd");
                        var increment = HttpUtility.ParseQueryString(myUri.Query).Get("su");


                        // The herd keeps its text after the first two characters, gets a BE
                        // prefix, and takes the su value as a suffix. Example: bc "XX1234" with su
                        // "2" gives "BE1234-2".
                        var reult = herd.Remove(0, 2);

                        var ResultOfHerd = "BE" + reult + "-" + increment;

                        var number = nar;
                        Id = number;

                        // The birth date must be exactly yyyyMMdd, or ParseExact throws.
                        DateNaissance = DateTime.ParseExact(birthDay, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

                        Robe = rc;
                        Sexe = gender;
                        TypeRacial = rt;
                        NumeroDeTroupeau = ResultOfHerd;
                        NumeroBoucleMere = bulleMere;
                    }
                    #endregion
                    #region TryParseAndroidFormat
                    else if (Qr.Contains("&"))
                    {
                        // Fields are read by position, so the ten key=value pairs must arrive in
                        // this fixed order. A missing pair throws IndexOutOfRange.
                        var dataList = Qr.Split('&');
                        var nameQrCode = dataList[0].Split('=')[1];
                        var NAR = dataList[1].Split('=')[1];
                        var herd = dataList[2].Split('=')[1];
                        var qualifMerese = dataList[3].Split('=')[1];
                        var sex = dataList[4].Split('=')[1];
                        var rt = dataList[5].Split('=')[1];
                        var rc = dataList[6].Split('=')[1];
                        var bulleMere = dataList[7].Split('=')[1];
                        var birthDay = dataList[8].Split('=')[1];
                        var increment = dataList[9].Split('=')[1];
                        // Encoded spaces are turned into real spaces, the second space-separated
                        // word is taken, and its first two characters are dropped.
                        var reult = herd.Replace("%20", " ").Replace("    ", " ").Split(' ')[1].Remove(0, 2);

                        var ResultOfHerd = "BE" + reult + "-" + increment;

                        var number = NAR;
                        Id = number;

                        DateNaissance = DateTime.ParseExact(birthDay, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

                        Robe = rc;
                        Sexe = sex;
                        TypeRacial = rt;
                        NumeroDeTroupeau = ResultOfHerd;
                        NumeroBoucleMere = bulleMere;
                    }
                    #endregion
                    #region TryParsePCFormat
                    else
                    {

                        var whole_nfc_string = Qr;
                        var split = "|";
                        // The text is expected to start and end with a separator. The empty first
                        // and last pieces are removed, leaving at least ten fields.
                        var first_split = whole_nfc_string.Split(new string[1] { split }, StringSplitOptions.None);
                        var first_splita = first_split.ToList();
                        first_splita.RemoveAt(0);
                        // The last piece is removed by its position.
                        first_splita.RemoveAt(first_splita.Count - 1);

                        Id = first_splita[0]; // r_nfc
                        DateNaissance = DateTime.ParseExact(first_splita[1], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture); //birth_date
                        Robe = first_splita[2]; // rc
                        Sexe = first_splita[3]; // bcsxc
                        TypeRacial = first_splita[4]; //RT
                        NumeroBoucleMere = first_splita[5]; //mm
                        NumeroVersionPasseport = Convert.ToInt32(first_splita[6]); // su
                        // Replaces the default status, so its Id is not set.
                        Status = new StatusEntity { BVD = first_splita[7], IBR = first_splita[8] }; //bvd / IBR
                        NumeroDeTroupeau = first_splita[9];
                    }

                    #endregion
                }
                else
                {
                    throw new Exception("Invalid Qr");
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex resets the stack trace to this line.
                throw ex;
            }
        }
    }
}
