/*
 * Gathers the app's lookup tables and fixed settings in one static class. It holds methods that
 * build code-to-label dictionaries from AppResources, read-only code tables, Xamarin.Forms
 * colours, storage key names, timer bounds, Bluetooth service identifiers and notification-hub
 * settings. Each label method builds a new collection on every call, so the labels follow the
 * resource strings at that moment and callers may change what they receive without affecting
 * anyone else. UserType reads LocalizedUserType, and the ConsultPreference helpers convert between
 * enum values and the labels listed by GetConsultPreferenceAsListChevronStringChevron. The only
 * assignable statics are TimerTime, F5Time and AzureSubscriptionTags.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Localisation;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace SyneRex.CoreShared.Common.Constant
{
    public static class Constant
    {
        /// <summary>
        /// Maps coat codes to numbered labels. Single-digit numbers carry a leading space, so a
        /// plain string sort keeps the numeric order: " 9 - …" sorts before "10 - …" because a
        /// space sorts before '1'.
        /// </summary>
        public static Dictionary<string, string> Robe()
        {
            return new Dictionary<string, string>

            {
                {"R", " 1 - " + AppResources.RobeRouge},
                {"RW", " 2 - " + AppResources.RobeRougePie},
                {"WR", " 3 - " + AppResources.RobePieRouge},
                {"W", " 4 - " + AppResources.RobeBlanc},
                {"WBL", " 5 - " + AppResources.RobePieBleue},
                {"BLUW", " 6 - " + AppResources.RobeBleuPie},
                {"WZ", " 7 - " + AppResources.RobePieNoire},
                {"BLW", " 8 - " + AppResources.RobeNoirPie},
                {"BL", " 9 - " + AppResources.RobeNoire},
                {"MBR", "10 - " + AppResources.RobeBrunSouris},
                {"LBR", "11 - " + AppResources.RobeBrunClair},
                {"DBR", "12 - " + AppResources.RobeBrunFonce},
                {"G", "13 - " + AppResources.RobeGris}
            };

        }

        /// <summary>
        /// Values are coalesced to an empty string, so a missing resource yields "" instead of a
        /// null label.
        /// </summary>
        public static Dictionary<string, string> Race()
        {
            return new Dictionary<string, string>
            {
                {"00", AppResources.RaceCroisement ?? ""},
                {"01", AppResources.RaceBBB ?? ""},     // Belgium Blue
                {"02", AppResources.RacePieRougeHolstein ?? ""},
                {"03", AppResources.RaceRouge ?? ""},
                {"04", AppResources.RacePieNoirHolstein ?? ""},
                {"05", AppResources.RaceBlancRouge ?? ""}
            };


        }

        /// <summary>
        /// A subset of Robe that keeps the same numbering and omits entries 3, 5, 7 and 10. The
        /// labels therefore match Robe for every code that is shared.
        /// </summary>
        public static Dictionary<string, string> MelrezaAllowedRobe()
        {
            return new Dictionary<string, string>
            {
                {"R", " 1 - " + AppResources.RobeRouge},
                {"RW", " 2 - " + AppResources.RobeRougePie},
                {"W", " 4 - " + AppResources.RobeBlanc},
                {"BLUW", " 6 - " + AppResources.RobeBleuPie},
                {"BLW", " 8 - " + AppResources.RobeNoirPie},
                {"BL", " 9 - " + AppResources.RobeNoire},
                {"LBR", "11 - " + AppResources.RobeBrunClair},
                {"DBR", "12 - " + AppResources.RobeBrunFonce},
                {"G", "13 - " + AppResources.RobeGris}
            };

        }

        /// <summary>
        /// Labels are prefixed with the male and female symbols, followed by the localized word.
        /// </summary>
        public static Dictionary<string, string> Sexe()
        {
            return new Dictionary<string, string>
            {
                {"MAL", "♂ " + AppResources.SexeMale},
                {"FEM", "♀ " + AppResources.SexeFemale}
            };

        }

        /// <summary>
        /// The empty-string key lets a blank code look up the unknown label. Unlike the other
        /// entries, that value is not coalesced to "".
        /// </summary>
        public static Dictionary<string, string> TypeRacial()
        {
            return new Dictionary<string, string>
            {
                {"MILK", AppResources.TypeRacialLaitier ?? "" },
                {"MEAT", AppResources.TypeRacialViandeux ?? "" },
                {"MXD", AppResources.TypeRacialMixte ?? ""},
                {"", AppResources.LabelUnknown }
            };

        }

        /// <summary>
        /// "NOTRE" is the only code that maps to the unknown label.
        /// </summary>
        public static Dictionary<string, string> Animal_Subtype()
        {
            return new Dictionary<string, string>
            {
                {"CHCK", AppResources.LabelPoulet },
                {"DUCK", AppResources.LabelCanard },
                {"PGN", AppResources.LabelPigeon },
                {"GSE", AppResources.LabelOie },
                {"QL", AppResources.LabelCaille},
                {"SWN", AppResources.LabelCygne },
                {"RSTR", AppResources.LabelCoq },
                {"TRK", AppResources.LabelDinde },
                {"CHICK", AppResources.LabelPoussin },
                {"PHST", AppResources.LabelFaisan },
                {"PRTG", AppResources.LabelPerdrix },
                {"GFWL", AppResources.LabelPintade },
                {"FCHCK", AppResources.LabelPouletFrit },
                {"SCHCK", AppResources.LabelPouletSoupe },
                {"NOTRE", AppResources.LabelUnknown },
            };

        }

        /// <summary>
        /// The "PERS", "OTH" and "QUAL" codes are valid keys but map to empty labels. UserType
        /// therefore accepts them and adds nothing visible for them.
        /// </summary>
        public static Dictionary<string, string> LocalizedUserType()
        {
            return new Dictionary<string, string>
            {
                {"FARM", AppResources.PickUserType0},
                {"DEALR", AppResources.PickUserType2},
                {"DLRFC", AppResources.PickUserType1},
                {"SLGHS", AppResources.PickUserType3},
                {"TRNS", AppResources.PickUserType5},
                {"VET", AppResources.PickUserType6},
                {"ASMY", AppResources.PickUserType7},
                {"PERS", "" }, {"OTH","" }, {"QUAL", "" }
            };
        }

        /// <summary>
        /// Turns one code or a comma-separated list of codes into a space-joined string of labels.
        /// Any code that is not a key of LocalizedUserType throws inside the loop, and the catch
        /// turns the whole result into the unknown label. Example: "FARM, VET" splits into "FARM"
        /// and "VET", builds " " + PickUserType0 + " " + PickUserType6, and the final Trim removes
        /// the leading space.
        /// </summary>
        public static string UserType(string type)
        {
            try
            {
                var translate = "";
                // Null or empty input returns early, before Contains or Split could be called on
                // it.
                if (string.IsNullOrEmpty(type))
                {
                    return AppResources.LabelUnknown;
                }
                var types = new[] {type};
                // A single code skips Split but is not trimmed, so " FARM" fails the lookup and
                // falls into the catch.
                if (type.Contains(","))
                {
                    types = type.Split(',').Select(s => s.Trim()).ToArray();
                }
                foreach (var singleType in types)
                {
                    // The dictionary is rebuilt on every pass of the loop, because
                    // LocalizedUserType creates a new one on each call.
                    translate += " " + LocalizedUserType()[singleType];
                }
                return translate.Trim();
            }
            catch (Exception)
            {
                return AppResources.LabelUnknown;
            }
        }

        /// <summary>
        /// Holds 26 two-letter country codes, each paired with a numbered localized country name.
        /// </summary>
        public static Dictionary<string, string> CountryCode()
        {
            return new Dictionary<string, string>
            {
                {"BG", AppResources.EuCountry1 }, {"CZ", AppResources.EuCountry2 }, {"DK", AppResources.EuCountry3 }, {"DE", AppResources.EuCountry4 },
                {"EE", AppResources.EuCountry5 }, {"IE", AppResources.EuCountry6 }, {"EL", AppResources.EuCountry7 }, {"ES", AppResources.EuCountry8 },
                {"FR", AppResources.EuCountry9 }, {"HR", AppResources.EuCountry10 }, {"IT", AppResources.EuCountry11 }, {"CY", AppResources.EuCountry12 },
                {"LV", AppResources.EuCountry13 }, {"LT", AppResources.EuCountry14 }, {"LU", AppResources.EuCountry15 }, {"HU", AppResources.EuCountry16 },
                {"MT", AppResources.EuCountry17 }, {"NL", AppResources.EuCountry18 }, {"AT", AppResources.EuCountry19 }, {"PL", AppResources.EuCountry20 },
                {"PT", AppResources.EuCountry21 }, {"RO", AppResources.EuCountry22 }, {"SI", AppResources.EuCountry23 }, {"SK", AppResources.EuCountry24 },
                {"FI", AppResources.EuCountry25 }, {"SE", AppResources.EuCountry26 },
            };
        }

        /// <summary>
        /// Keys are matched with the default case-sensitive comparer, so a lookup must use the same
        /// upper-case text.
        /// </summary>
        public static Dictionary<string, string> LoginError()
        {
            return new Dictionary<string, string>
            {
                {"INVALID PASSWORD" , AppResources.AlertInvalidPwd},
                {"INVALID USERNAME" , AppResources.AlertInvalidUserName}            
            };
        }

        /// <summary>
        /// Returns 15 labels, where index i holds TransportMouvement(i + 1). A caller that works by
        /// position has to keep this order.
        /// </summary>
        public static string[] LocalizedCategorieTransport()
        {
            return new [] {AppResources.TransportMouvement1, AppResources.TransportMouvement2,
                AppResources.TransportMouvement3, AppResources.TransportMouvement4, AppResources.TransportMouvement5, AppResources.TransportMouvement6, AppResources.TransportMouvement7,
                AppResources.TransportMouvement8, AppResources.TransportMouvement9, AppResources.TransportMouvement10, AppResources.TransportMouvement11, AppResources.TransportMouvement12,
                AppResources.TransportMouvement13, AppResources.TransportMouvement14, AppResources.TransportMouvement15 };
        }

        /// <summary>
        /// Codes are held as plain strings and matched by exact text. The field is readonly, but
        /// the list it points to can still be modified.
        /// </summary>
        public static readonly List<string> IBR_Bloquant = new List<string>()
        {
            "I-2-8",
            "I-1-4",
            "I-2-3",
            "I-3-3",
            "I-4-3",
            "I-0",
        };

        /// <summary>
        /// Converts three-digit ISO 3166-1 numeric country codes, kept as strings with their
        /// leading zeros (for example "040"), to alpha-2 codes.
        /// </summary>
        public static readonly Dictionary<string, string> CodePaysIsoInt = new Dictionary<string, string>
        {
            {"040", "AT"}, {"056", "BE" }, {"100", "BG" }, {"191", "HR"}, { "196", "CY"}, {"203", "CZ" }, {"208", "DK"},
            { "233", "EE"}, { "246", "FI"}, { "250", "FR"}, { "276", "DE"}, { "300", "GR"}, { "348", "HU"}, { "372", "IE"},
            { "380", "IT"}, { "428", "LV"}, { "440", "LT"}, { "442", "LU"}, { "470", "MT"}, { "528", "NL"}, { "616", "PL"},
            { "620", "PT"}, { "642", "RO"}, { "703", "SK"}, { "705", "SI"}, { "724", "ES"}, { "752", "SE"},
        };


        /// <summary>
        /// Maps two-letter language codes to language names written in lower case.
        /// </summary>
        public static readonly Dictionary<string, string> Language = new Dictionary<string, string>
        {
            { "FR", "francais" }, {"NL", "nederlands"}, {"DE", "deutsche" }, {"EN", "english"}
        };

        // The theme colours are written as the hex values of Melreza.Core's Theme, which this
        // library does not reference.
        public static readonly Dictionary<string, Color> MainTheme = new Dictionary<string, Color>
        {
            {"Vert", Color.FromHex("#218c21")},
            {"Rouge", Color.FromHex("#CC0000")},
            {"Orange", Color.FromHex("#eca400")},
            {"Yellow", Color.FromHex("#eca400")}, // On utilise plus le jaune mais sécurité
            {"Blue", Color.FromHex("#235789")}
        };

        /// <summary>
        /// Several of these colours reuse the same hex values as MainTheme and the fields below.
        /// For example, ColorRouge, ColorNegoTransRed and Rouge are all #CC0000.
        /// </summary>
        public static readonly Color ColorRouge = Color.FromHex("#CC0000");
        public static readonly Color ColorVert = Color.FromHex("#218c21");
        public static readonly Color ColorBlue = Color.FromHex("#157a6e");
        public static readonly Color ColorPouletOrange = Color.FromHex("#eca400");
        public static readonly Color ColorMelrezaOrange = Color.FromHex("#AF6629");
        /// <summary>
        /// Uses the same hex as ColorPouletOrange, so the two are indistinguishable on screen.
        /// </summary>
        public static readonly Color ColorPouletYellow = Color.FromHex("#eca400");
        public static readonly Color ColorMelrezaYellow = Color.FromHex("#AF2929"); // Gestion d'erreur, non utilisé normalement
        public static readonly Color ColorNegoTransBlue = Color.FromHex("#90C2E7");
        public static readonly Color ColorNegoTransCyanBlue = Color.FromHex("#4E8098");
        public static readonly Color ColorNegoTransRed = Color.FromHex("#CC0000");
        public static readonly Color ColorNegoTransLightGray = Color.FromHex("#CED3DC");
        public static readonly Color ColorNegoTransSnow = Color.FromHex("#FCF7F8");

        /// <summary>
        /// Orange and Yellow here differ from the Orange and Yellow entries of MainTheme, which
        /// both use #eca400.
        /// </summary>
        public static readonly Color Rouge = Color.FromHex("#CC0000");
        public static readonly Color Vert = Color.FromHex("#218c21");
        public static readonly Color Orange = Color.FromHex("#FF7400");
        public static readonly Color Yellow = Color.FromHex("#FFAA00");
        public static readonly Color Blue = Color.FromHex("#235789");
        public static readonly Color ColorBlueMedicament = Color.FromHex("#03a4c9");

        public static readonly Color ColorMelrezaBlue = Color.FromHex("#008080");
        public static readonly Color ColorPouletBlue = Color.FromHex("#235789");
        /// <summary>
        /// These are lookup names whose values are plain labels. They are separate from the AesKey
        /// and IVKey constants further down.
        /// </summary>
        public const string PwdKey = "PwdKey";
        public const string TokenKey = "TokenKey";
        public const string AesKeyKey = "AesKey";
        public const string IVKeyKey = "IVKey";

        /// <summary>
        /// Holds the same text as NotificationNumber, so comparing either one against a value gives
        /// the same result.
        /// </summary>
        public const string SANITRACEIDDEFAULT = "GetSanitraceIdFromLocalDb";

        /// <summary>
        /// Used to join several plate values into one string, with a space on each side of the plus
        /// sign.
        /// </summary>
        public const string LICENCEPLATESEPARATOR = " + ";

        public const string AesKey = "AES_KEY_PLACEHOLDER";
        public const string IVKey = "AES_IV_PLACEHOLDER";
        public const string RendacOperatorNumber = "BE03313736";

        /// <summary>
        /// 86400000 = 24 × 60 × 60 × 1000, which shows the timer values are in milliseconds.
        /// </summary>
        public const int MaxTimer = 86400000; // 1 day
        public const int MinTimer = 60000;    // 1 min
        /// <summary>
        /// Assignable at run time, unlike the two bounds above. Its default equals MinTimer.
        /// </summary>
        public static int TimerTime = 60000;  // 1 min default

        // F5 pour reactiver le Bluetooth

        public static double F5Time = 5;

        /// <summary>
        /// A fixed upper count of items to load.
        /// </summary>
        public const int MaxMelrezaToLoad = 15;
        public const string NotificationNumber = "GetSanitraceIdFromLocalDb";
        
        public const string ALLFLEXSERVICEGUID = "FFCACADE-AFDE-CADE-DEFA-CADE00000000";
        /// <summary>
        /// The first element is ALLFLEXSERVICEGUID itself, followed by three more identifiers tried
        /// as alternatives.
        /// </summary>
        public static readonly string[] ALLFLEXSERVICEGUIDARRAY = {ALLFLEXSERVICEGUID, "00000000-cade-defa-deca-deafdecacaff","00000000-defa-cade-afde-cadeffcacade","00000000-deca-fade-feca-deafdecacaff"};
        /// <summary>
        /// This is the standard Bluetooth Serial Port Profile UUID. The iOS value below is a text
        /// prefix, not a GUID.
        /// </summary>
        public const string DEFAULTBLUETOOTHSERVICEGUIDDROID = "00001101-0000-1000-8000-00805F9B34FB";
        public const string DEFAULTBLUETOOTHSERVICEGUIDIOS = "com.allflex-europe.";

        public const string MARCHECOUVERTDECINEY = "BE200082069";

        // Limitation nombre éléments pour métric iOS Event
        public const int MAXELEMENTTOLOAD = 30;

        /// <summary>
        /// Has only two entries, and one of its keys is a localized label. If EnumNone were empty,
        /// the initializer would throw on a duplicate key, and if it were null it would throw on a
        /// null key.
        /// </summary>
        public static Dictionary<string, System.Enum> GetConsultPreferenceAsDictionnary()
        {
            return new Dictionary<string, System.Enum>
            {
                {"", ConsultPreference.Undefined},
                {AppResources.EnumNone, ConsultPreference.None}
            };
        }

        public const string AzureNotificationHubName  = "beefmove"; 
        public const string AzureListenConnectionString = "Endpoint=sb://notification-namespace.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=SHARED_ACCESS_KEY_PLACEHOLDER";
        /// <summary>
        /// JSON template for Firebase data messages. $(messageParam) is a Notification Hubs
        /// template expression, filled in from the property of that name when a message is sent.
        /// </summary>
        public const string AzureFCMTemplateBody = "{\"data\":{\"message\":\"$(messageParam)\"}}";
        /// <summary>
        /// A settable property that starts with the single tag "default". Code that changes it
        /// replaces the array for every later reader.
        /// </summary>
        public static string[] AzureSubscriptionTags { get; set; } = new[] {"default"};
        public const string AzureDebugTag = "XamarinNotify";
        public const string AzureNotificationChannelName = "XamarinNotifyChannel";

        /// <summary>
        /// Undefined returns a single space rather than "". StringToConsultPreference treats
        /// whitespace as Undefined, so that value round-trips. Rfid has no case, so it also returns
        /// " " and reads back as Undefined.
        /// </summary>
        public static string ConsultPreferenceToString(ConsultPreference consultPreference)
        {
            switch (consultPreference)
            {
                case ConsultPreference.Undefined:
                    return " ";
                case ConsultPreference.None:
                    return AppResources.EnumNone;
                case ConsultPreference.Manual:
                    return AppResources.EnumManual;
                case ConsultPreference.Camera:
                    return AppResources.EnumCamera;
                case ConsultPreference.Bluetooth:
                    return AppResources.EnumBluetooth;
                // No RFid
                default:
                    return " ";
            }
        }

        /// <summary>
        /// Unknown and any value without a case both return an empty string. SortieNegociantAvecICA
        /// uses the plain negociant label.
        /// </summary>
        public static string ComprehensiveSortieType(NotificationType sortieType)
        {
            switch (sortieType)
            {
                case NotificationType.Unknown:
                    return "";
                case NotificationType.SortieNormale:
                    return AppResources.LabelSortieNormale;
                case NotificationType.SortieDeces:
                    return AppResources.LabelSortieDeces;
                case NotificationType.SortieAbattoir:
                    return AppResources.LabelSortieAbattoir;
                case NotificationType.SortieNegociantAvecICA:
                    return AppResources.LabelSortieNegociant;
                case NotificationType.Chargement:
                    return AppResources.MenuChargement;
                case NotificationType.Dechargement:
                    return AppResources.MenuDechargement;
                default:
                    return "";
            }

        }

        /// <summary>
        /// The order is None, Manual, Camera, Bluetooth, Rfid, after a leading "" entry. That first
        /// entry is the one StringToConsultPreference maps back to Undefined.
        /// </summary>
        public static List<string> GetConsultPreferenceAsListChevronStringChevron()
        {
            return new List<string>
            {
                "",
                AppResources.EnumNone,
                AppResources.EnumManual,
                AppResources.EnumCamera,
                AppResources.EnumBluetooth,
                AppResources.EnumRfid
            };
        }
        
        /// <summary>
        /// Compares exact text against the current localized labels, in the order listed, so the
        /// first match wins if two labels are equal. Input with surrounding spaces is not trimmed
        /// and falls through to Undefined.
        /// </summary>
        public static ConsultPreference StringToConsultPreference(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return ConsultPreference.Undefined;
            if (input == AppResources.EnumNone)
                return ConsultPreference.None;
            if (input == AppResources.EnumManual)
                return ConsultPreference.Manual;
            if (input == AppResources.EnumCamera)
                return ConsultPreference.Camera;
            if (input == AppResources.EnumBluetooth)
                return ConsultPreference.Bluetooth;
            if (input == AppResources.EnumRfid) return ConsultPreference.Rfid;
            return ConsultPreference.Undefined;
        }

        /// <summary>
        /// None and any status without a case both give the unknown label, and NotValid gives the
        /// generic error text.
        /// </summary>
        public static string GetSynchroStatutString(NotificationStatus status)
        {
            switch (status)
            {
                case NotificationStatus.Wait:
                    return AppResources.LabelWaitingToBeSynch;
                case NotificationStatus.None:
                    return AppResources.LabelUnknown;
                case NotificationStatus.Valid:
                    return AppResources.LabelSent;
                case NotificationStatus.NotValid:
                    return AppResources.GenericError;
                default:
                    return AppResources.LabelUnknown;
            }
        }
    }
}
