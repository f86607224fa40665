/*
 * Holds process-wide settings as public static fields of Variables: web-service endpoints, date
 * formats, separator strings with their percent-encoded forms, settings keys, image file names,
 * field lengths and code values. Nothing is computed after type initialization. The derived fields
 * are evaluated once, in textual order, when the class is first used: the endpoint URLs built on
 * URL and on one another, LOGINCONTROLLENGTH, COMPRESSCONTROLLENGTH and SIZEBOVINEOBJECT.
 * SIZEBOVINEOBJECT, for instance, sums its ten length fields to 10+2+15+8+1+1+2+5+5+5 = 54. The
 * fields are not readonly, so any code can reassign them, but a reassignment does not reach a
 * field already derived from it.
 */
namespace Poulet.Core.Common
{
	/// <summary>
	/// Global static variables.
	/// </summary>
	public class Variables
	{
		/// <summary>
		/// Instantiates a new instance of the <see cref="Variables"/> class.
		/// </summary>
		public Variables()
		{
		}

		// URL
		// URL Sanitel Current
		public static string SANITRACEURL = "https://qas.sanitel.be/int/qas_Sanitel_ExtInterfacingSvcs_v2/SanitelServices.asmx";

		/// <summary>
		/// This is a custom .NET format with a two-digit day, month and year, the hour in 24-hour
		/// form without a leading zero, and two-digit minutes. Each '/' is the culture's date
		/// separator rather than a literal slash, so formatted and parsed text follows the current
		/// culture unless a culture is passed explicitly.
		/// </summary>
		public static string DATEFORMAT = "dd/MM/yy H:mm";

		/// <summary>
		/// This is the date-only counterpart of DATEFORMAT, with the same two-digit year, so text
		/// parsed with either format gets its century from the calendar's two-digit-year rule.
		/// </summary>
		public static string DATEFORMATSHORT = "dd/MM/yy";

		public static int MAXNUMBEROFBIRTHDECLARATION = 4;// 1 à 4

		// Real URL with IP
		public static string URL = "https://203.0.113.27:18080/AppServer/webresources/";

		/// <summary>
		/// Each model.* base below is URL with a resource segment appended, and the endpoint fields
		/// further down append to those bases. Because static initializers run top to bottom, each
		/// base must stay below URL and each endpoint below its base. Otherwise the concatenation
		/// reads null, which C# treats as empty, and yields a bare relative path such as
		/// "model.users/login".
		/// </summary>
		public static string URLDISINFECTANT = URL + "model.disinfectant/";

		public static string URLUSERS = URL + "model.users/";

		public static string URLDISINFECTION = URL + "model.disinfection/";

		/// <summary>
		/// URLTRANSPORTORDER is both a base and the prefix of the two fields that follow.
		/// URLTRANSPORTORDERGET therefore resolves to URL followed by
		/// "model.transportOrder/getTransportOrderById/", and these three lines must keep their
		/// order.
		/// </summary>
		public static string URLTRANSPORTORDER = URL + "model.transportOrder/";
		public static string URLTRANSPORTORDERGET = URLTRANSPORTORDER + "getTransportOrderById/";
		public static string URLTRANSPORTORDERMODIFY = URLTRANSPORTORDER + "updateTransportOrder/";

		public static string URLREGISTERTOKEN = URL + "model.registerToken/";

		public static string URLEXPORTDATABASE = URL + "model.backup/";

		public static string URLANIMAL = URL + "model.animal/";

		public static string URLVEHICULES = URL + "model.vehicules/";

		public static string URLASSEMBLYPLACES = URL + "model.assembly/";

		public static string URLANIMALMOVEMENT = URL + "model.animalmovement/";

		public static string URLFAVORITES = URL + "model.favorites/";

		/// <summary>
		/// Unlike the neighbouring bases, this value has no trailing '/'. A segment appended to it,
		/// or to URLTESTDECOMPRESS, is joined directly onto "model.compressed".
		/// </summary>
		public static string URLCOMPRESSION = URL + "model.compressed";

		public static string URLMARKING = URL + "model.marking/";

		public static string URLARSIAAWEDATA = URL + "model.awe/";

		#region "URL WEBSERVICE"

		/// <summary>
		/// Endpoints end either with a name, such as login or logout, or with '/'. Text appended to
		/// one ending in '/' becomes a new path segment, while text appended to the others extends
		/// the last segment.
		/// </summary>
		public static string URLLOGIN = URLUSERS + "login";

		public static string URLEDITEMAIL = URLUSERS + "editEmail/";

		public static string URLEDITCOMPLEMENTARYDATAFLAG = URLUSERS + "editComplementaryData/";

		public static string URLAUTHENTIFICATION = URLUSERS + "authentification";

		/// <summary>
		/// URLTESTDECOMPRESS, URLADDDISINFECTION, URLANIMALNEWBORN and URLINOUT copy their base's
		/// value once at initialization. They compare equal to it but are separate fields, so
		/// reassigning the base later leaves them unchanged.
		/// </summary>
		public static string URLTESTDECOMPRESS = URLCOMPRESSION;

		public static string URLLOGOUT = URLUSERS + "logout";

		public static string URLLISTDISINFECTANT = URLDISINFECTANT + "listdisinfectant";

		public static string URLADDDISINFECTION = URLDISINFECTION;

		public static string URLDESINFECTIONSITE = URLDISINFECTANT + "disinfectionsite";

		public static string URLDESINFECTIONVEHICULE = URLDISINFECTANT + "disinfectionvehicule";

		public static string URLMYVEHICULES = URLVEHICULES + "myvehicules/";

		public static string URLMYSITES = URLASSEMBLYPLACES + "getMySites/";

		public static string URLMARKETS = URLASSEMBLYPLACES + "getMarkets/";

		public static string URLAWEDATA = URLARSIAAWEDATA + "getAweData";

		public static string URLANIMALNEWBORN = URLANIMAL;

		public static string URLINOUT = URLANIMALMOVEMENT;

		/// <summary>
		/// URLINOUT is the bare model.animalmovement base, while URLINVENTORY adds "inventory/" to
		/// that same base.
		/// </summary>
		public static string URLINVENTORY = URLANIMALMOVEMENT + "inventory/";

		public static string URLMYFAVORITES = URLFAVORITES + "getFavorites/";

		public static string URLDELETEFAVORITE = URLFAVORITES + "deleteFavorites/";

		public static string URLMARKINGSTOCK = URLMARKING + "getMarkingStock/";

		#endregion

		#region "IDENTIFICATION COMPTE"

		public static string SANITRACEUSER = "<SANITRACE_USER>";

		public static string SANITRACEMDP = "<SANITRACE_PASSWORD>";

		public static string SANITRACECERISEUSER = "<SANITRACE_CERISE_USER>";

		public static string SANITRACECERISEMDP = "<SANITRACE_CERISE_PASSWORD>";
		#endregion "IDENTIFICATION COMPTE"

		#region "VARIABLES PROGRAMME"
		/// <summary>
		/// Each separator is paired with its percent-encoded form from the URL standard: '/' is
		/// %2F, '-' is %2D and a space is %20. The encoded form can sit inside a single path
		/// segment, whereas an unencoded '/' would split the segment in two.
		/// </summary>
		public static string CHARSEPARATEWS = "/";

		public static string CHARSEPARATEWSSPECIALCHAR = "%2F";

		public static string CHARSEPARATE = "-";

		public static string CHARSEPARATESPECIALCHARS = "%2D";

		public static string SPACESPECIALCHARS = "%20";
		
		public static string SPACE = " ";

		/// <summary>
		/// '{' and '}' open and close a JSON object, and '&lt;' and '&gt;' open and close an XML
		/// tag; these fields hold those delimiters as one-character strings.
		/// </summary>
		public static string CHARJSONSTARTSWITH = "{";

		public static string CHARXMLSTARTSWITH = "<";

		public static string CHARJSONENDSWITH = "}";

		public static string CHARXMLENDSWITH = ">";

		/// <summary>
		/// Temps avant de considérer le serveur comme non disponible.
		/// </summary>
		public static int SERVERWAITINGTIME = 10; // 10 secondes

		/// <summary>
		/// This is a bare file name with no directory part, so where the file ends up depends on
		/// the directory it is combined with.
		/// </summary>
		public static string DBPATH = "UserData.db3";

		/// <summary>
		/// The key to store the application login.
		/// </summary>
		public static string APPVARIABLELOGIN = "LOGIN";

		/// <summary>
		/// The key to store the application list.
		/// </summary>
		public static string APPVARIABLELIST = "LIST";

		/// <summary>
		/// Token cerise.
		/// </summary>
		public static string TOKEN = "Poulet-Cerise";

		/// <summary>
		/// The login control.
		/// </summary>
		public static string LOGINCONTROL = "Poulet";

		/// <summary>
		/// The pipe control.
		/// </summary>
		public static string PIPE = "|";

		/// <summary>
		/// The back slash.
		/// </summary>
		public static string BACKSLASH = "\\";

		/// <summary>
		/// STAR and the fields below pair each control string with its percent-encoded form: %2A
		/// for '*', %5C for backslash, %7C for '|', %3B%3B%3B for ";;;" and %2F%2F%2F for "///".
		/// The two length fields are taken from their strings at type initialization, giving 6 for
		/// "Poulet" and 3 for ";;;". They therefore follow an edit to those literals in source, but
		/// not a later runtime reassignment.
		/// </summary>
		public static string STAR = "*";

		/// <summary>
		/// The star special char.
		/// </summary>
		public static string STARSPECIALCHAR = "%2A";

		/// <summary>
		/// The back slash special char.
		/// </summary>
		public static string BACKSLASHSPECIALCHAR = "%5C";

		/// <summary>
		/// The pipe special char.
		/// </summary>
		public static string PIPESPECIALCHAR = "%7C";

		/// <summary>
		/// The login control length.
		/// </summary>
		public static int LOGINCONTROLLENGTH = LOGINCONTROL.Length;

		/// <summary>
		/// The compression control.
		/// </summary>
		public static string COMPRESSCONTROL = ";;;";

		/// <summary>
		/// The compression control special chars.
		/// </summary>
		public static string COMPRESSCONTROLSPECIALCHARS = "%3B%3B%3B";

		/// <summary>
		/// The separate string.
		/// </summary>
		public static string SEPARATESTRING = "///";

		/// <summary>
		/// The separate string special chars.
		/// </summary>
		public static string SEPARATESTRINGSPECIALCHARS = "%2F%2F%2F";

		/// <summary>
		/// The compress control length.
		/// </summary>
		public static int COMPRESSCONTROLLENGTH = COMPRESSCONTROL.Length;

		#region "LANGUAGE"
		/// <summary>
		/// It starts as string.Empty rather than null, so it can be compared or measured before any
		/// language has been stored.
		/// </summary>
		public static string APPLICATIONLANGUAGE = string.Empty;
		#endregion

		#region "GRID"
		/// <summary>
		/// The grid column count.
		/// </summary>
		public static int GRIDCOLUMNCOUNT = 2;

		/// <summary>
		/// The grid row count.
		/// </summary>
		public static int GRIDROWCOUNT = 4;
		#endregion
		#endregion "VARIABLES PROGRAMME"

		#region "LANGUAGE SAVE IN SETTINGS"
		/// <summary>
		/// The app variable name.
		/// </summary>
		public static string APPLICATIONLANGUAGEVARIABLENAME = "LANGUAGE";

		/// <summary>
		/// These are the flag image names for the four languages, kept beside the settings key
		/// declared just above.
		/// </summary>
		public static string FRENCHFLAG = "francais.png";

		public static string ENGLISHFLAG = "english.png";

		public static string DUTCHFLAG = "nederlands.png";

		public static string GERMANFLAG = "deutsche.png";
		#endregion "LANGUAGE SAVE IN SETTINGS"

		#region "PATH IMAGES"
		/// <summary>
		/// Image names are bare file names, and most icons come in white, black or red variants
		/// that are named by a colour suffix in French or English.
		/// </summary>
		public static string PATHBOVINICONBLACK = "ic_cow_black.png";

		public static string PATHBOVINICONWHITE = "ic_cow_white.png";

		public static string PATHSORTIE = "sortie.png";

		public static string PATHADDWHITE = "ic_add_whitex.png";

		public static string PATHADDBLACK = "ic_add_black.png";

		public static string PATHARROWBLACK = "ic_arrow.png";

		public static string PATHBACKUPWHITE = "ic_backup_white.png";

		public static string PATHSYNCWHITE = "ic_sync_white.png";

		public static string PATHADDBLACK2 = "ic_add_black_48dp.png";

		/// <summary>
		/// PATHFILTERWHITE and PATHFILTERBLACK name the same file, so replacing ic_filter.png
		/// changes both icons. Giving one variant its own image means changing only that field.
		/// </summary>
		public static string PATHFILTERWHITE = "ic_filter.png";

		public static string PATHFILTERBLACK = "ic_filter.png";

		public static string PATHHAMBURGER = "hamburger.png";

		public static string PATHBUYPAGEWHITE = "ic_caddie_blanc.png";

		public static string PATHBUYPAGEBLACK = "ic_caddie_noir.png";

		public static string PATHSELLPAGEWHITE = "ic_main_blanc.png";

		public static string PATHSELLPAGEBLACK = "ic_main_noir.png";

		public static string PATHSELLPAGERED = "ic_main_rouge.png";

		public static string PATHMYTRUCKWHITE = "ic_camion_blanc.png";

		public static string PATHMYTRUCKBLACK = "ic_camion_noir.png";

		public static string PATHCHARGEMENTBLACK = "ic_chargement_noir.png";

		public static string PATHCHARGEMENTWHITE = "ic_chargement_blanc.png";

		public static string PATHDECHARGEMENTBLACK = "ic_dechargement_noir.png";

		public static string PATHDECHARGEMENTWHITE = "ic_dechargement_blanc.png";

		public static string PATHDESINFECTIONWHITE = "ic_desinfection_blanc.png";

		public static string PATHDESINFECTIONRED = "ic_desinfection_rouge.png";

		public static string PATHDESINFECTIONBLACK = "ic_desinfection_noir.png";

		public static string PATHLISTOPERATIONSWHITE = "ic_list_operations_blanc.png";

		public static string PATHLISTOPERATIONSRED = "ic_list_operations_rouge.png";

		public static string PATHLISTOPERATIONSBLACK = "ic_list_operations_noir.png";

		/// <summary>
		/// PATHDEMANDETRANSPORTPAGEWHITE and PATHTRANSPORTPAGEBLACK reuse the files of
		/// PATHMYTRUCKWHITE and PATHMYTRUCKBLACK, so replacing either file changes both icons that
		/// use it.
		/// </summary>
		public static string PATHDEMANDETRANSPORTPAGEWHITE = "ic_camion_blanc.png";

		public static string PATHTRANSPORTPAGEBLACK = "ic_camion_noir.png";

		public static string PATHLISTBOVINSWHITE = "ic_list_melreza_blanc.png";

		public static string PATHLISTBOVINSBLACK = "ic_list_melreza_noir.png";

		public static string PATHSETTINGSWHITE = "ic_settings_blanc.png";

		public static string PATHSETTINGSBLACK = "ic_settings_noir.png";

		public static string PATHLOGOUTWHITE = "ic_logout_blanc.png";

		public static string PATHLOGOUTRED = "ic_logout_rouge.png";

		public static string PATHLOGOWHITE = "logo_cerise_white.png";

		public static string PATHLOGOWHITEOLD = "logo_cerise_old.png";

		public static string PATHLOGORED = "logo_cerise_red.png";

		public static string PATHCODEBAR = "ic_barcode.png";

		public static string PATHSEARCHWHITE = "ic_search_white.png";

		public static string PATHFAVORITESBLACK = "favori.png";

		public static string PATHFAVORITESRED = "ic_favoris_rouge.png";

		public static string PATHFAVORITESWHITE = "ic_favoris_blanc.png";

		public static string PATHEDITELEMENT = "ic_edit_noir.png";

		public static string PATHREMOVEELEMENT = "ic_remove_element.png";

		public static string PATHBUTTONCHECKED = "ic_button_checked_black.png";

		public static string PATHBUTTONUNCHECKED = "ic_button_unchecked_black.png";

		/// <summary>
		/// PATHNAISSANCEBLACK and PATHNAISSANCERED both point at the same file as PATHADDBLACK,
		/// while PATHNAISSANCEWHITE uses an image of its own.
		/// </summary>
		public static string PATHNAISSANCEWHITE = "ceriseWhite.png";

		public static string PATHNAISSANCEBLACK = "ic_add_black.png";

		public static string PATHNAISSANCERED = "ic_add_black.png";
		#endregion "PATH IMAGES"

		#region "CONTROLE DES CHAMPS"

		/// <summary>
		/// The length bovine identifier.
		/// </summary>
		public static int LENGTHBOVINEID = 10;

		/// <summary>
		/// The length passport v.
		/// </summary>
		public static int LENGTHPASSPORTV = 2;

		/// <summary>
		/// The length bovine sn un.
		/// </summary>
		public static int LENGTHBOVINESNUN = 15;

		/// <summary>
		/// The length bovine birthday.
		/// </summary>
		public static int LENGTHBOVINEBIRTHDAY = 8;

		/// <summary>
		/// The length bovine sex.
		/// </summary>
		public static int LENGTHBOVINESEX = 1;

		/// <summary>
		/// The length bovine racial type.
		/// </summary>
		public static int LENGTHBOVINERACIALTYPE = 1;

		/// <summary>
		/// The length bovine robe.
		/// </summary>
		public static int LENGTHBOVINEROBE = 2;

		/// <summary>
		/// The length bovine bvd.
		/// </summary>
		public static int LENGTHBOVINEBVD = 5;

		/// <summary>
		/// The length bovine ibr.
		/// </summary>
		public static int LENGTHBOVINEIBR = 5;

		/// <summary>
		/// The length bovine price.
		/// </summary>
		public static int LENGTHBOVINEPRICE = 5;

		/// <summary>
		/// The size bovine object.
		/// </summary>
		public static int SIZEBOVINEOBJECT = LENGTHBOVINEID + LENGTHPASSPORTV + LENGTHBOVINESNUN
		                                     + LENGTHBOVINEBIRTHDAY + LENGTHBOVINESEX + LENGTHBOVINERACIALTYPE
		                                     + LENGTHBOVINEROBE + LENGTHBOVINEBVD + LENGTHBOVINEIBR + LENGTHBOVINEPRICE;

		/// <summary>
		/// This value is held as a string, unlike the int codes in the MOUVEMENT region, so it
		/// matches only the exact text "-8". Comparing it with an int requires a conversion first.
		/// </summary>
		public static string IDMARKETBOUGHT = "-8";
		#endregion "CONTROLE DES CHAMPS"

		#region "MOUVEMENT"
		/// <summary>
		/// The five movement codes are consecutive ints from 9 to 13, all distinct, so a value
		/// equals at most one of them. A new code needs a value outside this set to stay
		/// distinguishable.
		/// </summary>
		public static int WSMOVEMENT = 9;

		public static int WSSANITELMOVEMENT = 10;

		public static int WSDISINFECTION = 11;

		public static int IDBOUGHT = 12;

		public static int IDSOLD = 13;
		#endregion "MOUVEMENT"

		#region "TransportOrder"
		/// <summary>
		/// The two transport order states are the distinct ints 1 and 2, so a single equality test
		/// tells them apart.
		/// </summary>
		public static int NEWTRANSPORTORDER = 1;

		public static int MODIFIEDTRANSPORTORDER = 2;
		#endregion "TransportOrder"

		#region "STATUS"
		/// <summary>
		/// These are three distinct upper-case status strings. C# string equality is ordinal and
		/// case-sensitive, so the same word in another case matches none of them.
		/// </summary>
		public static string AWESTATUSIMPORTANT = "IMPORTANT";

		public static string AWESTATUSNOTIMPORTANT = "NOTIMPORTANT";

		public static string AWESTATUSNOTEXISTS = "NOTEXISTS";
		#endregion

		#region "AWE"
		/// <summary>
		/// Each AWE field holds a key string, and a case-sensitive lookup matches the value, not
		/// the field name.
		/// </summary>
		public static string AWEAGEDISPARITION = "agedisparition";

		/// <summary>
		/// This value, "animalraceVelvalin", has an upper-case V, unlike the other lower-case keys,
		/// so an ordinal comparison with an all-lower-case spelling fails.
		/// </summary>
		public static string AWEANIMALRACEARSIA = "animalraceVelvalin";

		public static string AWEAPTIBOIRE = "aptiboire";

		public static string AWEAVORTON = "avorton";

		public static string AWECATEGORIEPOIDS = "categoriepoids";

		public static string AWECONFORMATIONVIANDE = "conformationviande";

		public static string AWEDEFAUT = "defaut";

		public static string AWEFORMATLAITIER = "formatlaitier";

		public static string AWEGENDER = "gender";

		public static string AWEMORTALITE = "mortalite";

		public static string AWEMOTIFABATTAGE = "motifabattage";

		public static string AWEMOTIFVENTE = "motifvente";

		public static string AWEOSSATURE = "ossature";

		public static string AWEPRESENTATION = "presentation";

		public static string AWERACE = "race";

		public static string AWEROBE = "robe";

		public static string AWETYPEPOIDS = "typepoids";

		public static string AWETYPERACIAL = "typeracial";

		/// <summary>
		/// The value is "veauxpis", which differs in spelling from the field name, so only this
		/// exact text matches.
		/// </summary>
		public static string AWEVEAUPIS = "veauxpis";

		public static string AWEVELAGE = "velage";

		public static string AWEVITALITE = "vitalite";
		#endregion
	}
}
