namespace SyneRex.CoreShared.Localisation {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyneRex.CoreShared.Localisation.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AlertBluetoothIsOffWouldYouLikeToTurnItOn {
            get {
                return ResourceManager.GetString("AlertBluetoothIsOffWouldYouLikeToTurnItOn", resourceCulture);
            }
        }
        
        public static string AlertBluetoothSerialErrorAdapterDisabled {
            get {
                return ResourceManager.GetString("AlertBluetoothSerialErrorAdapterDisabled", resourceCulture);
            }
        }
        
        public static string AlertBluetoothSerialErrorConnectionError {
            get {
                return ResourceManager.GetString("AlertBluetoothSerialErrorConnectionError", resourceCulture);
            }
        }
        
        public static string AlertBluetoothSerialErrorDeviceNotInRangeOrTurnedOff {
            get {
                return ResourceManager.GetString("AlertBluetoothSerialErrorDeviceNotInRangeOrTurnedOff", resourceCulture);
            }
        }
        
        public static string AlertBluetoothSerialErrorNoAdapter {
            get {
                return ResourceManager.GetString("AlertBluetoothSerialErrorNoAdapter", resourceCulture);
            }
        }
        
        public static string AlertBluetoothSerialErrorNoDeviceFound {
            get {
                return ResourceManager.GetString("AlertBluetoothSerialErrorNoDeviceFound", resourceCulture);
            }
        }
        
        public static string AlertDisconected {
            get {
                return ResourceManager.GetString("AlertDisconected", resourceCulture);
            }
        }
        
        public static string AlertIdentifiant {
            get {
                return ResourceManager.GetString("AlertIdentifiant", resourceCulture);
            }
        }
        
        public static string AlertInvalidPwd {
            get {
                return ResourceManager.GetString("AlertInvalidPwd", resourceCulture);
            }
        }
        
        public static string AlertInvalidUserName {
            get {
                return ResourceManager.GetString("AlertInvalidUserName", resourceCulture);
            }
        }
        
        public static string AlertNoInternet {
            get {
                return ResourceManager.GetString("AlertNoInternet", resourceCulture);
            }
        }
        
        public static string AlertNotificationEnvoyeOk {
            get {
                return ResourceManager.GetString("AlertNotificationEnvoyeOk", resourceCulture);
            }
        }
        
        public static string AlertPassword {
            get {
                return ResourceManager.GetString("AlertPassword", resourceCulture);
            }
        }
        
        public static string AlertPleaseWait {
            get {
                return ResourceManager.GetString("AlertPleaseWait", resourceCulture);
            }
        }
        
        public static string AlertSyncRunning {
            get {
                return ResourceManager.GetString("AlertSyncRunning", resourceCulture);
            }
        }
        
        public static string AlertUserNotFound {
            get {
                return ResourceManager.GetString("AlertUserNotFound", resourceCulture);
            }
        }
        
        public static string BoutonLogin {
            get {
                return ResourceManager.GetString("BoutonLogin", resourceCulture);
            }
        }
        
        public static string BoutonOk {
            get {
                return ResourceManager.GetString("BoutonOk", resourceCulture);
            }
        }
        
        public static string ContactTexboxPlaceHolder {
            get {
                return ResourceManager.GetString("ContactTexboxPlaceHolder", resourceCulture);
            }
        }
        
        public static string EnumBluetooth {
            get {
                return ResourceManager.GetString("EnumBluetooth", resourceCulture);
            }
        }
        
        public static string EnumCamera {
            get {
                return ResourceManager.GetString("EnumCamera", resourceCulture);
            }
        }
        
        public static string EnumManual {
            get {
                return ResourceManager.GetString("EnumManual", resourceCulture);
            }
        }
        
        public static string EnumNone {
            get {
                return ResourceManager.GetString("EnumNone", resourceCulture);
            }
        }
        
        public static string EnumRfid {
            get {
                return ResourceManager.GetString("EnumRfid", resourceCulture);
            }
        }
        
        public static string EtablissementTypeASMYA {
            get {
                return ResourceManager.GetString("EtablissementTypeASMYA", resourceCulture);
            }
        }
        
        public static string EtablissementTypeASMYB {
            get {
                return ResourceManager.GetString("EtablissementTypeASMYB", resourceCulture);
            }
        }
        
        public static string EtablissementTypeASMYP {
            get {
                return ResourceManager.GetString("EtablissementTypeASMYP", resourceCulture);
            }
        }
        
        public static string EtablissementTypeFARM {
            get {
                return ResourceManager.GetString("EtablissementTypeFARM", resourceCulture);
            }
        }
        
        public static string EtablissementTypeTRNS {
            get {
                return ResourceManager.GetString("EtablissementTypeTRNS", resourceCulture);
            }
        }
        
        public static string EuCountry0 {
            get {
                return ResourceManager.GetString("EuCountry0", resourceCulture);
            }
        }
        
        public static string EuCountry1 {
            get {
                return ResourceManager.GetString("EuCountry1", resourceCulture);
            }
        }
        
        public static string EuCountry10 {
            get {
                return ResourceManager.GetString("EuCountry10", resourceCulture);
            }
        }
        
        public static string EuCountry11 {
            get {
                return ResourceManager.GetString("EuCountry11", resourceCulture);
            }
        }
        
        public static string EuCountry12 {
            get {
                return ResourceManager.GetString("EuCountry12", resourceCulture);
            }
        }
        
        public static string EuCountry13 {
            get {
                return ResourceManager.GetString("EuCountry13", resourceCulture);
            }
        }
        
        public static string EuCountry14 {
            get {
                return ResourceManager.GetString("EuCountry14", resourceCulture);
            }
        }
        
        public static string EuCountry15 {
            get {
                return ResourceManager.GetString("EuCountry15", resourceCulture);
            }
        }
        
        public static string EuCountry16 {
            get {
                return ResourceManager.GetString("EuCountry16", resourceCulture);
            }
        }
        
        public static string EuCountry17 {
            get {
                return ResourceManager.GetString("EuCountry17", resourceCulture);
            }
        }
        
        public static string EuCountry18 {
            get {
                return ResourceManager.GetString("EuCountry18", resourceCulture);
            }
        }
        
        public static string EuCountry19 {
            get {
                return ResourceManager.GetString("EuCountry19", resourceCulture);
            }
        }
        
        public static string EuCountry2 {
            get {
                return ResourceManager.GetString("EuCountry2", resourceCulture);
            }
        }
        
        public static string EuCountry20 {
            get {
                return ResourceManager.GetString("EuCountry20", resourceCulture);
            }
        }
        
        public static string EuCountry21 {
            get {
                return ResourceManager.GetString("EuCountry21", resourceCulture);
            }
        }
        
        public static string EuCountry22 {
            get {
                return ResourceManager.GetString("EuCountry22", resourceCulture);
            }
        }
        
        public static string EuCountry23 {
            get {
                return ResourceManager.GetString("EuCountry23", resourceCulture);
            }
        }
        
        public static string EuCountry24 {
            get {
                return ResourceManager.GetString("EuCountry24", resourceCulture);
            }
        }
        
        public static string EuCountry25 {
            get {
                return ResourceManager.GetString("EuCountry25", resourceCulture);
            }
        }
        
        public static string EuCountry26 {
            get {
                return ResourceManager.GetString("EuCountry26", resourceCulture);
            }
        }
        
        public static string EuCountry27 {
            get {
                return ResourceManager.GetString("EuCountry27", resourceCulture);
            }
        }
        
        public static string EuCountry3 {
            get {
                return ResourceManager.GetString("EuCountry3", resourceCulture);
            }
        }
        
        public static string EuCountry4 {
            get {
                return ResourceManager.GetString("EuCountry4", resourceCulture);
            }
        }
        
        public static string EuCountry5 {
            get {
                return ResourceManager.GetString("EuCountry5", resourceCulture);
            }
        }
        
        public static string EuCountry6 {
            get {
                return ResourceManager.GetString("EuCountry6", resourceCulture);
            }
        }
        
        public static string EuCountry7 {
            get {
                return ResourceManager.GetString("EuCountry7", resourceCulture);
            }
        }
        
        public static string EuCountry8 {
            get {
                return ResourceManager.GetString("EuCountry8", resourceCulture);
            }
        }
        
        public static string EuCountry9 {
            get {
                return ResourceManager.GetString("EuCountry9", resourceCulture);
            }
        }
        
        public static string GenericCancel {
            get {
                return ResourceManager.GetString("GenericCancel", resourceCulture);
            }
        }
        
        public static string GenericError {
            get {
                return ResourceManager.GetString("GenericError", resourceCulture);
            }
        }
        
        public static string GenericSuivant {
            get {
                return ResourceManager.GetString("GenericSuivant", resourceCulture);
            }
        }
        
        public static string LabelAchat {
            get {
                return ResourceManager.GetString("LabelAchat", resourceCulture);
            }
        }
        
        public static string LabelAppVersion {
            get {
                return ResourceManager.GetString("LabelAppVersion", resourceCulture);
            }
        }
        
        public static string LabelBluetoothSerialStateConnected {
            get {
                return ResourceManager.GetString("LabelBluetoothSerialStateConnected", resourceCulture);
            }
        }
        
        public static string LabelBluetoothSerialStateDisabled {
            get {
                return ResourceManager.GetString("LabelBluetoothSerialStateDisabled", resourceCulture);
            }
        }
        
        public static string LabelBluetoothSerialStateEnabled {
            get {
                return ResourceManager.GetString("LabelBluetoothSerialStateEnabled", resourceCulture);
            }
        }
        
        public static string LabelBluetoothSerialStateListening {
            get {
                return ResourceManager.GetString("LabelBluetoothSerialStateListening", resourceCulture);
            }
        }
        
        public static string LabelCaille {
            get {
                return ResourceManager.GetString("LabelCaille", resourceCulture);
            }
        }
        
        public static string LabelCanard {
            get {
                return ResourceManager.GetString("LabelCanard", resourceCulture);
            }
        }
        
        public static string LabelConnectionError {
            get {
                return ResourceManager.GetString("LabelConnectionError", resourceCulture);
            }
        }
        
        public static string LabelCoq {
            get {
                return ResourceManager.GetString("LabelCoq", resourceCulture);
            }
        }
        
        public static string LabelCygne {
            get {
                return ResourceManager.GetString("LabelCygne", resourceCulture);
            }
        }
        
        public static string LabelDinde {
            get {
                return ResourceManager.GetString("LabelDinde", resourceCulture);
            }
        }
        
        public static string LabelDixAns {
            get {
                return ResourceManager.GetString("LabelDixAns", resourceCulture);
            }
        }
        
        public static string LabelFaisan {
            get {
                return ResourceManager.GetString("LabelFaisan", resourceCulture);
            }
        }
        
        public static string LabelOie {
            get {
                return ResourceManager.GetString("LabelOie", resourceCulture);
            }
        }
        
        public static string LabelPerdrix {
            get {
                return ResourceManager.GetString("LabelPerdrix", resourceCulture);
            }
        }
        
        public static string LabelPigeon {
            get {
                return ResourceManager.GetString("LabelPigeon", resourceCulture);
            }
        }
        
        public static string LabelPintade {
            get {
                return ResourceManager.GetString("LabelPintade", resourceCulture);
            }
        }
        
        public static string LabelPoulet {
            get {
                return ResourceManager.GetString("LabelPoulet", resourceCulture);
            }
        }
        
        public static string LabelPouletFrit {
            get {
                return ResourceManager.GetString("LabelPouletFrit", resourceCulture);
            }
        }
        
        public static string LabelPouletSoupe {
            get {
                return ResourceManager.GetString("LabelPouletSoupe", resourceCulture);
            }
        }
        
        public static string LabelPourVousConnecterVeuillezUtiliserVosIdentifiantsDuPORTAILCERISEExistant {
            get {
                return ResourceManager.GetString("LabelPourVousConnecterVeuillezUtiliserVosIdentifiantsDuPORTAILCERISEExistant", resourceCulture);
            }
        }
        
        public static string LabelPoussin {
            get {
                return ResourceManager.GetString("LabelPoussin", resourceCulture);
            }
        }
        
        public static string LabelQuinzeAns {
            get {
                return ResourceManager.GetString("LabelQuinzeAns", resourceCulture);
            }
        }
        
        public static string LabelQuinzePlus {
            get {
                return ResourceManager.GetString("LabelQuinzePlus", resourceCulture);
            }
        }
        
        public static string LabelSaveLogins {
            get {
                return ResourceManager.GetString("LabelSaveLogins", resourceCulture);
            }
        }
        
        public static string LabelSendDB {
            get {
                return ResourceManager.GetString("LabelSendDB", resourceCulture);
            }
        }
        
        public static string LabelSent {
            get {
                return ResourceManager.GetString("LabelSent", resourceCulture);
            }
        }
        
        public static string LabelSixAns {
            get {
                return ResourceManager.GetString("LabelSixAns", resourceCulture);
            }
        }
        
        public static string LabelSixMois {
            get {
                return ResourceManager.GetString("LabelSixMois", resourceCulture);
            }
        }
        
        public static string LabelSortieAbattoir {
            get {
                return ResourceManager.GetString("LabelSortieAbattoir", resourceCulture);
            }
        }
        
        public static string LabelSortieDeces {
            get {
                return ResourceManager.GetString("LabelSortieDeces", resourceCulture);
            }
        }
        
        public static string LabelSortieNegociant {
            get {
                return ResourceManager.GetString("LabelSortieNegociant", resourceCulture);
            }
        }
        
        public static string LabelSortieNormale {
            get {
                return ResourceManager.GetString("LabelSortieNormale", resourceCulture);
            }
        }
        
        public static string LabelTroisAns {
            get {
                return ResourceManager.GetString("LabelTroisAns", resourceCulture);
            }
        }
        
        public static string LabelUnAn {
            get {
                return ResourceManager.GetString("LabelUnAn", resourceCulture);
            }
        }
        
        public static string LabelUnknown {
            get {
                return ResourceManager.GetString("LabelUnknown", resourceCulture);
            }
        }
        
        public static string LabelUnMois {
            get {
                return ResourceManager.GetString("LabelUnMois", resourceCulture);
            }
        }
        
        public static string LabelVente {
            get {
                return ResourceManager.GetString("LabelVente", resourceCulture);
            }
        }
        
        public static string LabelWaitingForReview {
            get {
                return ResourceManager.GetString("LabelWaitingForReview", resourceCulture);
            }
        }
        
        public static string LabelWaitingToBeSynch {
            get {
                return ResourceManager.GetString("LabelWaitingToBeSynch", resourceCulture);
            }
        }
        
        public static string LabelZero {
            get {
                return ResourceManager.GetString("LabelZero", resourceCulture);
            }
        }
        
        public static string MenuChargement {
            get {
                return ResourceManager.GetString("MenuChargement", resourceCulture);
            }
        }
        
        public static string MenuDechargement {
            get {
                return ResourceManager.GetString("MenuDechargement", resourceCulture);
            }
        }
        
        public static string MenuDemandeTransport {
            get {
                return ResourceManager.GetString("MenuDemandeTransport", resourceCulture);
            }
        }
        
        public static string MenuScanner {
            get {
                return ResourceManager.GetString("MenuScanner", resourceCulture);
            }
        }
        
        public static string PickUserType0 {
            get {
                return ResourceManager.GetString("PickUserType0", resourceCulture);
            }
        }
        
        public static string PickUserType1 {
            get {
                return ResourceManager.GetString("PickUserType1", resourceCulture);
            }
        }
        
        public static string PickUserType2 {
            get {
                return ResourceManager.GetString("PickUserType2", resourceCulture);
            }
        }
        
        public static string PickUserType3 {
            get {
                return ResourceManager.GetString("PickUserType3", resourceCulture);
            }
        }
        
        public static string PickUserType4 {
            get {
                return ResourceManager.GetString("PickUserType4", resourceCulture);
            }
        }
        
        public static string PickUserType5 {
            get {
                return ResourceManager.GetString("PickUserType5", resourceCulture);
            }
        }
        
        public static string PickUserType6 {
            get {
                return ResourceManager.GetString("PickUserType6", resourceCulture);
            }
        }
        
        public static string PickUserType7 {
            get {
                return ResourceManager.GetString("PickUserType7", resourceCulture);
            }
        }
        
        public static string PlaceholderEmail {
            get {
                return ResourceManager.GetString("PlaceholderEmail", resourceCulture);
            }
        }
        
        public static string PlaceHolderIdentifiant {
            get {
                return ResourceManager.GetString("PlaceHolderIdentifiant", resourceCulture);
            }
        }
        
        public static string PlaceHolderPwd {
            get {
                return ResourceManager.GetString("PlaceHolderPwd", resourceCulture);
            }
        }
        
        public static string ProductionTypeHatchL {
            get {
                return ResourceManager.GetString("ProductionTypeHatchL", resourceCulture);
            }
        }
        
        public static string ProductionTypeHatchLM {
            get {
                return ResourceManager.GetString("ProductionTypeHatchLM", resourceCulture);
            }
        }
        
        public static string ProductionTypeHatchM {
            get {
                return ResourceManager.GetString("ProductionTypeHatchM", resourceCulture);
            }
        }
        
        public static string ProductionTypeNone {
            get {
                return ResourceManager.GetString("ProductionTypeNone", resourceCulture);
            }
        }
        
        public static string ProductionTypePE {
            get {
                return ResourceManager.GetString("ProductionTypePE", resourceCulture);
            }
        }
        
        public static string ProductionTypePO {
            get {
                return ResourceManager.GetString("ProductionTypePO", resourceCulture);
            }
        }
        
        public static string ProductionTypePV {
            get {
                return ResourceManager.GetString("ProductionTypePV", resourceCulture);
            }
        }
        
        public static string ProductionTypeSE {
            get {
                return ResourceManager.GetString("ProductionTypeSE", resourceCulture);
            }
        }
        
        public static string ProductionTypeSO {
            get {
                return ResourceManager.GetString("ProductionTypeSO", resourceCulture);
            }
        }
        
        public static string ProductionTypeSV {
            get {
                return ResourceManager.GetString("ProductionTypeSV", resourceCulture);
            }
        }
        
        public static string ProductionTypeVL {
            get {
                return ResourceManager.GetString("ProductionTypeVL", resourceCulture);
            }
        }
        
        public static string ProductionTypeVOL {
            get {
                return ResourceManager.GetString("ProductionTypeVOL", resourceCulture);
            }
        }
        
        public static string ProductionTypeVOV {
            get {
                return ResourceManager.GetString("ProductionTypeVOV", resourceCulture);
            }
        }
        
        public static string ProductionTypeVV {
            get {
                return ResourceManager.GetString("ProductionTypeVV", resourceCulture);
            }
        }
        
        public static string RaceBBB {
            get {
                return ResourceManager.GetString("RaceBBB", resourceCulture);
            }
        }
        
        public static string RaceBlancRouge {
            get {
                return ResourceManager.GetString("RaceBlancRouge", resourceCulture);
            }
        }
        
        public static string RaceCroisement {
            get {
                return ResourceManager.GetString("RaceCroisement", resourceCulture);
            }
        }
        
        public static string RacePieNoirHolstein {
            get {
                return ResourceManager.GetString("RacePieNoirHolstein", resourceCulture);
            }
        }
        
        public static string RacePieRougeHolstein {
            get {
                return ResourceManager.GetString("RacePieRougeHolstein", resourceCulture);
            }
        }
        
        public static string RaceRouge {
            get {
                return ResourceManager.GetString("RaceRouge", resourceCulture);
            }
        }
        
        public static string RobeBlanc {
            get {
                return ResourceManager.GetString("RobeBlanc", resourceCulture);
            }
        }
        
        public static string RobeBleuPie {
            get {
                return ResourceManager.GetString("RobeBleuPie", resourceCulture);
            }
        }
        
        public static string RobeBrunClair {
            get {
                return ResourceManager.GetString("RobeBrunClair", resourceCulture);
            }
        }
        
        public static string RobeBrunFonce {
            get {
                return ResourceManager.GetString("RobeBrunFonce", resourceCulture);
            }
        }
        
        public static string RobeBrunSouris {
            get {
                return ResourceManager.GetString("RobeBrunSouris", resourceCulture);
            }
        }
        
        public static string RobeGris {
            get {
                return ResourceManager.GetString("RobeGris", resourceCulture);
            }
        }
        
        public static string RobeNoire {
            get {
                return ResourceManager.GetString("RobeNoire", resourceCulture);
            }
        }
        
        public static string RobeNoirPie {
            get {
                return ResourceManager.GetString("RobeNoirPie", resourceCulture);
            }
        }
        
        public static string RobePieBleue {
            get {
                return ResourceManager.GetString("RobePieBleue", resourceCulture);
            }
        }
        
        public static string RobePieNoire {
            get {
                return ResourceManager.GetString("RobePieNoire", resourceCulture);
            }
        }
        
        public static string RobePieRouge {
            get {
                return ResourceManager.GetString("RobePieRouge", resourceCulture);
            }
        }
        
        public static string RobeRouge {
            get {
                return ResourceManager.GetString("RobeRouge", resourceCulture);
            }
        }
        
        public static string RobeRougePie {
            get {
                return ResourceManager.GetString("RobeRougePie", resourceCulture);
            }
        }
        
        public static string SexeFemale {
            get {
                return ResourceManager.GetString("SexeFemale", resourceCulture);
            }
        }
        
        public static string SexeMale {
            get {
                return ResourceManager.GetString("SexeMale", resourceCulture);
            }
        }
        
        public static string TestGeneration {
            get {
                return ResourceManager.GetString("TestGeneration", resourceCulture);
            }
        }
        
        public static string TransportMouvement1 {
            get {
                return ResourceManager.GetString("TransportMouvement1", resourceCulture);
            }
        }
        
        public static string TransportMouvement10 {
            get {
                return ResourceManager.GetString("TransportMouvement10", resourceCulture);
            }
        }
        
        public static string TransportMouvement11 {
            get {
                return ResourceManager.GetString("TransportMouvement11", resourceCulture);
            }
        }
        
        public static string TransportMouvement12 {
            get {
                return ResourceManager.GetString("TransportMouvement12", resourceCulture);
            }
        }
        
        public static string TransportMouvement13 {
            get {
                return ResourceManager.GetString("TransportMouvement13", resourceCulture);
            }
        }
        
        public static string TransportMouvement14 {
            get {
                return ResourceManager.GetString("TransportMouvement14", resourceCulture);
            }
        }
        
        public static string TransportMouvement15 {
            get {
                return ResourceManager.GetString("TransportMouvement15", resourceCulture);
            }
        }
        
        public static string TransportMouvement2 {
            get {
                return ResourceManager.GetString("TransportMouvement2", resourceCulture);
            }
        }
        
        public static string TransportMouvement3 {
            get {
                return ResourceManager.GetString("TransportMouvement3", resourceCulture);
            }
        }
        
        public static string TransportMouvement4 {
            get {
                return ResourceManager.GetString("TransportMouvement4", resourceCulture);
            }
        }
        
        public static string TransportMouvement5 {
            get {
                return ResourceManager.GetString("TransportMouvement5", resourceCulture);
            }
        }
        
        public static string TransportMouvement6 {
            get {
                return ResourceManager.GetString("TransportMouvement6", resourceCulture);
            }
        }
        
        public static string TransportMouvement7 {
            get {
                return ResourceManager.GetString("TransportMouvement7", resourceCulture);
            }
        }
        
        public static string TransportMouvement8 {
            get {
                return ResourceManager.GetString("TransportMouvement8", resourceCulture);
            }
        }
        
        public static string TransportMouvement9 {
            get {
                return ResourceManager.GetString("TransportMouvement9", resourceCulture);
            }
        }
        
        public static string TransportStatusError {
            get {
                return ResourceManager.GetString("TransportStatusError", resourceCulture);
            }
        }
        
        public static string TransportStatusLoading {
            get {
                return ResourceManager.GetString("TransportStatusLoading", resourceCulture);
            }
        }
        
        public static string TransportStatusOnTheRoad {
            get {
                return ResourceManager.GetString("TransportStatusOnTheRoad", resourceCulture);
            }
        }
        
        public static string TransportStatusOver {
            get {
                return ResourceManager.GetString("TransportStatusOver", resourceCulture);
            }
        }
        
        public static string TransportStatusPlanned {
            get {
                return ResourceManager.GetString("TransportStatusPlanned", resourceCulture);
            }
        }
        
        public static string TransportStatusUnknown {
            get {
                return ResourceManager.GetString("TransportStatusUnknown", resourceCulture);
            }
        }
        
        public static string TransportStatusUnLoading {
            get {
                return ResourceManager.GetString("TransportStatusUnLoading", resourceCulture);
            }
        }
        
        public static string TypeRacialLaitier {
            get {
                return ResourceManager.GetString("TypeRacialLaitier", resourceCulture);
            }
        }
        
        public static string TypeRacialMixte {
            get {
                return ResourceManager.GetString("TypeRacialMixte", resourceCulture);
            }
        }
        
        public static string TypeRacialViandeux {
            get {
                return ResourceManager.GetString("TypeRacialViandeux", resourceCulture);
            }
        }
    }
}
