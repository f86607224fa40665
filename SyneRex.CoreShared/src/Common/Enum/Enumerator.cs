/*
 * Gathers the app's enums in one static class, together with GetAge, which turns an Age member
 * into its number. Members without an explicit value number from zero in source order, so stored
 * or serialized integers depend on that order. Several enums give one value to more than one name.
 * Those names compare equal, converting the value back to text may yield any of them, and a switch
 * can carry only one of them as a case label. The Flags enums mix single-bit members with values
 * that share bits, which decides what HasFlag and the bit tests in EnumExtension report.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyneRex.CoreShared.Common.Extension;

namespace SyneRex.CoreShared.Common.Enum
{
    /// <summary>
    /// Toutes les Enumerations
    /// </summary>
    public static class Enumerator
    {
        /// <summary>
        /// Each Description string holds the same number that GetAge returns for that member, so
        /// the two must be changed together.
        /// </summary>
        public enum Age
        {
            [Description("0")]
            Zero,
            [Description("30")]
            UnMois,
            [Description("180")]
            SixMois,
            [Description("365")]
            UnAn,
            [Description("1095")]
            TroisAns,
            [Description("2190")]
            SixAns,
            [Description("3650")]
            DixAns,
            [Description("5475")]
            QuinzeAns,
            [Description("99999")]
            QuinzePlus
        }
        public enum AnalyseStatus
        {
            Ouverte,
            Complete,
            Attribuee,
            EnCours,
            Analysee,
        }
        /// <summary>
        /// The values are fixed at 10, 11 and 12 instead of counting from zero, so reordering the
        /// members does not change them, and a cast from 0 gives no named member.
        /// </summary>
        public enum BluetoothBond
        {
            None = 10,
            Bonding = 11,
            Bonded = 12
        }
        public enum BoucleState
        {
            Available,
            InUse,
            UnUsable,
            NEW,
            TO_BE_ADDED,
            TO_BE_REMOVED
        }
        /// <summary>
        /// Unknown to Manual are fixed at 0 to 3 and PereInconnu at 6, so 4 and 5 have no name.
        /// Insemination is 2 and Saillie 1 here, the reverse of OriginPere, so an integer cast
        /// between the two enums swaps them.
        /// </summary>
        public enum MelrezaOriginPere
        {
            Unknown = 0,
            Saillie = 1,
            Insemination = 2,
            Manuel = 3,
            /// <summary>
            /// Same values as Insemination and Saillie: the father page writes those and the birth
            /// summary titles the sire by these.
            /// </summary>
            Artificielle = Insemination,
            Naturelle = Saillie,
            PereInconnu = 6,
        }
        public enum BoxUsed
        {
            Velvalin,
            Autre
        }
        /// <summary>
        /// XmlEnum sets the text XmlSerializer writes and reads for each member, for example
        /// CERISE_PASDERETOURSANITEL for Cerise_PasDeRetourSanitel. The integer values still follow
        /// source order, 0 to 15.
        /// </summary>
        public enum CeriseXmlStatus
        {
            [XmlEnum("UNKNOWN")]
            Unknown,
            [XmlEnum("WAITING")]
            Waiting,
            [XmlEnum("SUCCESS")]
            Success,
            [XmlEnum("WARNING")]
            Warning,
            [XmlEnum("ERROR")]
            Error,
            [XmlEnum("CANCEL")]
            Cancel,
            [XmlEnum("ACCEPTED")]
            Accepted,
            [XmlEnum("CANCELED")]
            Canceled,
            [XmlEnum("CERISE_PASDERETOURSANITEL")]
            Cerise_PasDeRetourSanitel,
            [XmlEnum("INFORMED")]
            Informed,
            [XmlEnum("NOTOKSCRIPT")]
            NotOkScript,
            [XmlEnum("PROCESSEDONLIMSACCEPTED")]
            ProcessedOnLimsAccepted,
            [XmlEnum("PROCESSEDONLIMSREFUSED")]
            ProcessedOnLimsRefused,
            [XmlEnum("RECEIVED")]
            Received,
            [XmlEnum("SENT")]
            Sent,
            [XmlEnum("VALIDATIONERROR")]
            ValidationError
        }
        public enum ChargementSource
        {
            EnFerme,
            MonCentre,
            Other
        }
        public enum ColisStatus
        {
            Nouveau,
            EnTransit,
            Receptionne
        }
        /// <summary>
        /// Undefined is 0, the value of an unset field, and is distinct from None (1).
        /// </summary>
        public enum ConsultPreference
        {
            Undefined,
            None,
            Manual,
            Camera,
            Bluetooth,
            Rfid,
        }
        /// <summary>
        /// DataContract with EnumMember on every member lets DataContractSerializer write each
        /// member by its name. Values 1 to 9 are counts, not bits, so they overlap: Registered (3)
        /// is Unknown|Created, Refused (5) is Unknown|Over, and NoOneToNotice (7) holds 1, 2 and 4.
        /// HasFlag and masks on these values therefore match more than one member.
        /// </summary>
        [DataContract, Flags]
        public enum DealState
        {
            [EnumMember]
            Unknown = 1,

            [EnumMember]
            Created = 2,

            [EnumMember]
            Registered = 3,

            [EnumMember]
            Over = 4,

            [EnumMember]
            Refused = 5,

            [EnumMember]
            TransporterIsNotAmobileUser = 6,

            [EnumMember]
            NoOneToNotice = 7,

            [EnumMember]
            TransportError = 8,

            [EnumMember]
            TransportRequest = 9,

            /// <summary>
            /// From CONFIRMED (16) upward, each member owns a bit of its own above the highest low
            /// code, 9 (bits 0 and 3). Any of them can be ORed with one low code and still be read
            /// back.
            /// </summary>
            [EnumMember]
            CONFIRMED = 1 << 4,

            [EnumMember]
            Cancel = 1 << 5,

            [EnumMember]
            Concrétisée = 1 << 6,

            [EnumMember]
            DEALER_UNKNOWN = 1 << 7,

            [EnumMember]
            Done = 1 << 8,

            [EnumMember]
            ERROR = 1 << 9,

            [EnumMember]
            Refusé = 1 << 10,

            [EnumMember]
            RequestCanceled = 1 << 11,

            [EnumMember]
            RequestDenied = 1 << 12,

            [EnumMember]
            RequestNotValidated = 1 << 13,

            [EnumMember]
            RequestReceive = 1 << 14,

            [EnumMember]
            RequestSent = 1 << 15,

            [EnumMember]
            RequestTransmitted = 1 << 16,

            [EnumMember]
            RequestTransporterValidated = 1 << 17,

            [EnumMember]
            RequestValidated = 1 << 18,

            [EnumMember]
            Sale = 1 << 19,

            [EnumMember]
            TRANSPORTER_UNKNOWN = 1 << 20,

            [EnumMember]
            TRANSPORT_DEMAND = 1 << 21,

            [EnumMember]
            ToSign = 1 << 22
        }
        /// <summary>
        /// Every member except NONE is a single bit: 1 to 16, then 32 to 8192. HasFlag tests on
        /// them are therefore exact. HasFlag(NONE) is true for every value, as it is for any zero
        /// flag.
        /// </summary>
        [DataContract, Flags]
        public enum DealType
        {
            [EnumMember]
            Unknown = 1,

            [EnumMember]
            Sale = 2,

            [EnumMember]
            Purchase = 4,

            [EnumMember]
            TransportRequest = 8,

            [EnumMember]
            AnalyseRequest = 16,

            /// <summary>
            /// No type bit set.
            /// </summary>
            [EnumMember]
            NONE = 0,

            /// <summary>
            /// Achat through Vente take bits 5 to 13, separate from Unknown to AnalyseRequest in
            /// bits 0 to 4. HasFlag for Purchase does not match Achat, and HasFlag for Sale does
            /// not match Vente.
            /// </summary>
            [EnumMember]
            Achat = 1 << 5,

            [EnumMember]
            DemandeTransport = 1 << 6,

            [EnumMember]
            EnchèreEntrante = 1 << 7,

            [EnumMember]
            EnchèreSortante = 1 << 8,

            [EnumMember]
            FOR_ME_PURCHASE = 1 << 9,

            [EnumMember]
            FOR_ME_SALE = 1 << 10,

            [EnumMember]
            FOR_ME_TRANSPORT = 1 << 11,

            [EnumMember]
            TRANSPORT = 1 << 12,

            [EnumMember]
            Vente = 1 << 13
        }
        public enum FacilityType
        {
            ASMYB,
            ASMYA,
            ASMYP,
            SLGHS,
            TRNS,
            FARM
        }
        /// <summary>
        /// Values run from 0 to 28 in source order, so adding a member anywhere but the end shifts
        /// every later one. Operation (2) and OPERATION (19) are different values.
        /// </summary>
        public enum IconBadgeIndex
        {
            Chargement,
            Dechargement,
            Operation,
            DemandeTransport,
            Camion,
            Desinfection,
            Achat,
            Vente,
            Consult, 
            Favori,
            Naissance,
            Sortie,
            Inventaire,
            SaniCommande,
            BIRTH,
            BUY_ANIMAL,
            CATTLE_LIST,
            DEMAT_TRANSPORT,
            EXIT,
            OPERATION,
            OPE_FAV,
            ParcoursAchatIndex,
            ParcoursVenteIndex,
            Purchase,
            SALES,
            SANITARY_ORDER,
            SCAN,
            Sale,
            TransportIndex
        }
        /// <summary>
        /// GET to PATCH hold 0 to 4; the two aliases below add no new values.
        /// </summary>
        public enum Method
        {
            GET,
            POST,
            DELETE,
            PUT,
            PATCH,
            /// <summary>
            /// Same value as GET, so ApiClient sends it as a GET.
            /// </summary>
            Get = GET,
            /// <summary>
            /// Same value as POST, so ApiClient sends it as a POST with its body.
            /// </summary>
            Post = POST
        }
        /// <summary>
        /// The values are fixed at 0, 1 and 2, so they do not depend on member order.
        /// </summary>
        public enum MethodeTransfert
        {
            Internet = 0,
            Nfc = 1,
            QrCode = 2
        }
        public enum MotifPicker
        {
            KitAchat,
            Mort,
            Maladie
        }
        public enum NegociantOperationType
        {
            IN,
            OUT,
            EXP,
            IMP
        }
        /// <summary>
        /// Wait to Validated take 0 to 23 in order; Waiting, ERROR and SENT reuse 7, 10 and 21.
        /// </summary>
        public enum NotificationStatus
        {
            Wait,
            None,
            Valid,
            NotValid,
            APPROUVED,
            Active,
            Complete,
            Created,
            Default,
            Draft,
            Error,
            Ko,
            Neutral,
            New,
            NoStatus,
            NotProcessed,
            NotSend,
            Ok,
            RESPONSE_ERROR,
            Received,
            Select,
            Sent,
            Unknown,
            Validated,
            /// <summary>
            /// Same value as Created: a new declaration is made Waiting and the operations-waiting
            /// centre lists the Created ones.
            /// </summary>
            Waiting = Created,
            /// <summary>
            /// warning is set explicitly to 24. After Waiting = Created (7), an unset member would
            /// take 8 and clash with Default, so it is placed right after Validated (23) instead.
            /// </summary>
            warning = Validated + 1,
            /// <summary>
            /// Same value as Error: the birth manager writes ERROR and the readers test Error.
            /// </summary>
            ERROR = Error,
            /// <summary>
            /// Same value as Sent: the birth manager writes SENT and the readers test Sent.
            /// </summary>
            SENT = Sent
        }
        /// <summary>
        /// Unknown to None take 0 to 15, with NONE (14) and None (15) as separate values. Every
        /// alias below maps to SortieNormale (2), SortieDeces (3), SortieAbattoir (4) or
        /// SortieNegociantAvecICA (5), so a switch over this enum may name each of those values
        /// only once.
        /// </summary>
        public enum NotificationType
        {
            Unknown,
            Naissance,
            SortieNormale,
            SortieDeces,
            SortieAbattoir,
            SortieNegociantAvecICA,
            Chargement,
            Dechargement,
            TransportRequest,
            All,
            Entree,
            InconnuLue,
            IntroductionDeBovinsII62Synchro,
            MovementIN05Synchro,
            NONE,
            None,
            /// <summary>
            /// The exit types that the exit page builds its notification from. Each has the value of
            /// the exit-type button name that SelectTypeSortie parses (SortieNormale, SortieDeces,
            /// SortieAbattoir, SortieNegociantAvecICA), so a chosen exit reaches its case.
            /// </summary>
            MovementNC = SortieNormale,
            MovementND = SortieDeces,
            FoodChainNA = SortieAbattoir,
            FoodChainNC = SortieNegociantAvecICA,
            /// <summary>
            /// The same four exits under the names that the exit summary, the complementary screen,
            /// the complementary data and the buyer check switch on: normal, death, slaughterhouse,
            /// dealer in that order, so each exit reaches its case there too.
            /// </summary>
            Normal = SortieNormale,
            Death = SortieDeces,
            Slaughter = SortieAbattoir,
            TradingTrader = SortieNegociantAvecICA,
            /// <summary>
            /// These synchronisation names follow the same order as the groups above (normal,
            /// death, slaughterhouse, dealer) and share their values.
            /// </summary>
            ExportDeBovinsDEsiSynchro = SortieNormale,
            MortalityOlympusSynchro = SortieDeces,
            SlaughterhouseExportDeBovinsI14Synchro = SortieAbattoir,
            ExportDeBovinsE49Synchro = SortieNegociantAvecICA,
            /// <summary>
            /// The SortiePar names do the same, ending with SortieParCessionTemporaire on
            /// SortieNegociantAvecICA (5).
            /// </summary>
            SortieParVente = SortieNormale,
            SortieParMortalite = SortieDeces,
            SortieParAbattage = SortieAbattoir,
            SortieParCessionTemporaire = SortieNegociantAvecICA,
            /// <summary>
            /// The last three cover only values 3 to 5: Mouvement is SortieDeces, Sanitrace is
            /// SortieAbattoir and FoodChain is SortieNegociantAvecICA. None of them is 2.
            /// </summary>
            Mouvement = SortieDeces,
            Sanitrace = SortieAbattoir,
            FoodChain = SortieNegociantAvecICA
        }
        /// <summary>
        /// Pere_inconnu is 0, Insemination 1 and Saillie 2, which differ from MelrezaOriginPere for
        /// the same names.
        /// </summary>
        public enum OriginPere
        {
            Pere_inconnu,
            Insemination,
            Saillie
        }
        public enum PouletNotificationStatus
        {
            WaitingToBeSentToSanitel,
            WaitingToBeUnload,
            WaitingToBeSentToTransporter,
            SentToTransporter,
            ValidSentToSanitel,
            NotValid,
            ToBeReviewed,
            Unknown
        }
        public enum PouletSearchOption
        {
            DateTime,
            IntegerId
        }
        public enum PouletTypeNaissance
        {
            Naissance_normale,
            Avorton,
            Mort_ne_boucle,
            NC
        }
        /// <summary>
        /// Unknown is 0, so an unset field of this type reads as Unknown.
        /// </summary>
        public enum ProductionTypeCode
        {
            Unknown,
            CO,
            PV,
            PE,
            PO,
            VV,
            VL,
            SV,
            VOV,
            VOL,
            SE,
            SO,
            ABATTOIR
        }
        public enum Provenance
        {
            Mon_troupeau,
            Ferme,
            Marche,
            Mon_emplacement_marche,
            Autre,
            Inconnu
        }
        /// <summary>
        /// The values are 0, 1, 2, 3, 4, 8 and 16. SenderNoticed (3) is
        /// NoneNoticedYet|DestinataireNoticed, so HasFlag(SenderNoticed) is true for any value
        /// holding both. HasFlag(Unknown) is always true because Unknown is 0.
        /// </summary>
        [DataContract, Flags]
        public enum PushNotificationState
        {
            [EnumMember]
            Unknown = 0,

            [EnumMember]
            NoneNoticedYet = 1,

            [EnumMember]
            DestinataireNoticed = 2,

            [EnumMember]
            SenderNoticed = 3,

            [EnumMember]
            TransporterNoticed = 4,

            [EnumMember]
            NoNotification = 8,

            [EnumMember]
            NotSent = 16
        }
        public enum RamassageStatus
        {
            Nouveau,
            EnTransit,
            Receptionne
        }
        public enum ReportState
        {
            Unknown,
            Sent,
            ReadyToSend,
            Error
        }
        public enum RetagTypeBoucle
        {
            OneClassic,
            OneElectronic,
            TwoClassic,
            OneClassicAndOneElectronic
        }
        public enum ScreenOrientation
        {
            Portrait,
            Landscape
        }
        public enum SearchOption
        {
            MelrezaEntity,
            DateTime,
            IntegerId,
            BOUCLE,
            BOVINID,
            DATE,
            ID,
            MARK
        }
        /// <summary>
        /// ToUiString has texts only for the first five members; the other four get the generic
        /// error text.
        /// </summary>
        public enum SerialBluetoothError
        {
            NoAdapter,
            AdapterIsDisabled,
            NoDeviceFound,
            DeviceNotInRangeOrTurnedOff,
            ConnectionError,
            Disabled,
            PairedDeviceListEmpty,
            SocketClosedOrBroken,
            SocketIsNull
        }
        /// <summary>
        /// ToUiString labels Disabled to Listening; Acquiring, Ready and Shutdown get the unknown
        /// label.
        /// </summary>
        public enum SerialBluetoothState
        {
            Disabled,
            Enabled,
            Connected,
            Listening,
            Acquiring,
            Ready,
            Shutdown
        }
        /// <summary>
        /// Male 0, Femelle 1 and Unknown 2 are the numbers EnumSexConverter returns, so this order
        /// must hold.
        /// </summary>
        public enum Sexe
        {
            Male,
            Femelle,
            Unknown
        }
        public enum State
        {
            NotTransmitted,
            ValidatedFromAcheteur,
            ValidatedFromVendeur,
            ValidatedFromTransporteur,
            Aborted,
            Archived,
            Accepted,
            Actif,
            COMMIT,
            COMPLETE,
            PROCESS,
            REJECT,
            Rejected
        }
        /// <summary>
        /// Names that differ only in case or spelling are separate values, for example DELETED and
        /// Deleted, SYNCHRONISED, SYNCHRONIZED and Synchronized, or TRANSMIT and Transmit. Only the
        /// three aliases at the end share values.
        /// </summary>
        public enum TransmitState
        {
            UpToDate,
            ToBeUploaded,
            ToBeDeleted,
            ToBeReviewed,
            ALREADY_SYNCED,
            COMPLETE,
            CONFIRMED,
            Cancel,
            DELETED,
            Deleted,
            DoNotSent,
            DownloadedFromServer,
            FAILED,
            MANUAL,
            NOT_SYNCHRONISED,
            None,
            NotSent,
            NotTransmitedYet,
            PENDING,
            PendingRecept,
            SYNCHRONISED,
            SYNCHRONIZED,
            Sent,
            Synchronized,
            TO_BE_DELETED,
            TRANSMIT,
            ToBeSent,
            Transmit,
            True,
            Updated,
            WAITING_DELETE,
            WAITING_FOR_SYNC,
            WAIT_PUSH,
            /// <summary>
            /// Same value as Deleted: the lot pages write Delete and the lot push sends the rows in
            /// Deleted as deletions.
            /// </summary>
            Delete = Deleted,
            /// <summary>
            /// Same value as ToBeUploaded: the favourite page writes Waiting and the favourite push
            /// uploads the rows in ToBeUploaded.
            /// </summary>
            Waiting = ToBeUploaded,
            /// <summary>
            /// Same value as MANUAL: the swiped deal card writes PutInCloud and the deal push
            /// uploads the rows in MANUAL.
            /// </summary>
            PutInCloud = MANUAL
        }
        /// <summary>
        /// GetNextTransportState walks Planned, Loading, UnLoading, Over; OnTheRoad has a visual
        /// but is not a step of that walk.
        /// </summary>
        public enum TransportState
        {
            Unknown,
            Planned,
            Loading,
            OnTheRoad,
            UnLoading,
            Over,
            Error
        }
        /// <summary>
        /// Root is 0 and the other four are all 60. Trunk, Branch, Stem and Leaf therefore compare
        /// equal, a switch can name only one of them, and converting 60 to text may give any of the
        /// four names.
        /// </summary>
        public enum TreeLevel
        {
            Root,
            Trunk = 60,
            Branch = 60,
            Stem = 60,
            Leaf = 60,
        }
        public enum TypeDeTransport
        {
            National,
            Import,
            Export
        }
        /// <summary>
        /// UNKNOWN to MortNeBoucle are 0 to 3. The explicit values 5 to 9 go to CSR, Jumeaux,
        /// NonDefini, Single and Avortement, and 4 has no name. Each remaining alias reuses 1, 2 or
        /// 3.
        /// </summary>
        public enum TypeNaissance
        {
            UNKNOWN,
            NaissanceNormale,
            Avorton,
            MortNeBoucle,
            AVORTEMENT = Avorton,
            /// <summary>
            /// The abortion of the birth buttons: the birth summary leaves out the sex and coat,
            /// which an abortion has not, under this name.
            /// </summary>
            AbortionApres8Mois = Avorton,
            Avortee = Avorton,
            /// <summary>
            /// Avortement is 9, a value of its own, while AVORTEMENT, spelled the same apart from
            /// case, is Avorton (2).
            /// </summary>
            Avortement = 9,
            CSR = 5,
            Jumeaux = 6,
            Mort = MortNeBoucle,
            MortKyste = MortNeBoucle,
            /// <summary>
            /// MortNe is Avorton (2), not MortNeBoucle (3) like the other death names around it.
            /// </summary>
            MortNe = Avorton,
            Morte = MortNeBoucle,
            Mortinatalité = MortNeBoucle,
            Mortinee = MortNeBoucle,
            NaissanceMort = MortNeBoucle,
            NonDefini = 7,
            Normal = NaissanceNormale,
            Normale = NaissanceNormale,
            Single = 8,
            Vivant = NaissanceNormale,
        }
        public enum TypeRacial
        {
            Laitier,
            Viandeux,
            Mixte
        }
        /// <summary>
        /// FARM to QUAL own bits 0 to 12, one each, and Abattoir to Vehicule own bits 13 to 23.
        /// </summary>
        [DataContract, Flags]
        public enum UserType
        {
            /// <summary>
            /// ANY is the OR of bits 0 to 12 (8191), and IMPORTANT is the OR of bits 0 to 4 (31).
            /// C# resolves the members they name, so their place at the top does not matter. As
            /// composites, HasFlag(ANY) is true only when all thirteen bits are set, and
            /// GetUniqueFlags on ANY returns ANY and IMPORTANT as well as the thirteen single bits.
            /// </summary>
            [EnumMember]
            ANY = FARM | DEALR | DLRFC | SLGHS | TRNS | VET | OTH | ASMY | PERS | FDTN | MEAT | DRVR | QUAL,

            [EnumMember]
            IMPORTANT = FARM | DEALR | DLRFC | SLGHS | TRNS,

            [EnumMember]
            FARM = 1 << 0,

            [EnumMember]
            DEALR = 1 << 1,

            [EnumMember]
            DLRFC = 1 << 2,

            [EnumMember]
            SLGHS = 1 << 3,

            [EnumMember]
            TRNS = 1 << 4,

            [EnumMember]
            VET = 1 << 5,

            [EnumMember]
            OTH = 1 << 6,

            [EnumMember]
            ASMY = 1 << 7,

            [EnumMember]
            PERS = 1 << 8,

            [EnumMember]
            FDTN = 1 << 9,

            [EnumMember]
            MEAT = 1 << 10,

            [EnumMember]
            DRVR = 1 << 11,

            [EnumMember]
            QUAL = 1 << 12,

            /// <summary>
            /// Bits 13 to 23: one single bit per member.
            /// </summary>
            [EnumMember]
            Abattoir = 1 << 13,

            [EnumMember]
            Collecteur = 1 << 14,

            [EnumMember]
            Commercant = 1 << 15,

            [EnumMember]
            Marchand = 1 << 16,

            [EnumMember]
            OPERATOR = 1 << 17,

            [EnumMember]
            Producteur = 1 << 18,

            [EnumMember]
            Qualicert = 1 << 19,

            [EnumMember]
            Qualiviande = 1 << 20,

            [EnumMember]
            TransporterManager = 1 << 21,

            [EnumMember]
            Transporteur = 1 << 22,

            [EnumMember]
            Vehicule = 1 << 23,

            /// <summary>
            /// An int has too few bits left for one bit per name, so each of the following members
            /// holds two of bits 24 to 30, a pair no other member uses. No member's value contains
            /// another's, so HasFlag stays exact on a value that holds any of the single-bit members
            /// and at most one of these two-bit members.
            /// </summary>
            [EnumMember]
            Abattoirs = (1 << 24) | (1 << 25),

            [EnumMember]
            Abbatoir = (1 << 24) | (1 << 26),

            [EnumMember]
            AgentCommercial = (1 << 24) | (1 << 27),

            [EnumMember]
            Aggrementee = (1 << 24) | (1 << 28),

            [EnumMember]
            All = (1 << 24) | (1 << 29),

            [EnumMember]
            Autre = (1 << 24) | (1 << 30),

            [EnumMember]
            Boucherie = (1 << 25) | (1 << 26),

            [EnumMember]
            Captif = (1 << 25) | (1 << 27),

            [EnumMember]
            Carcasier = (1 << 25) | (1 << 28),

            [EnumMember]
            CentreRassemblement = (1 << 25) | (1 << 29),

            [EnumMember]
            Eleveurs = (1 << 25) | (1 << 30),

            [EnumMember]
            GroupementTechniqueAgricole = (1 << 26) | (1 << 27),

            [EnumMember]
            Marchant = (1 << 26) | (1 << 28),

            [EnumMember]
            Pacage = (1 << 26) | (1 << 29),

            [EnumMember]
            PetitCommercant = (1 << 26) | (1 << 30),

            [EnumMember]
            PRODUCTEUR = (1 << 27) | (1 << 28),

            [EnumMember]
            Producer = (1 << 27) | (1 << 29),

            [EnumMember]
            TransporteurFRM = (1 << 27) | (1 << 30),

            [EnumMember]
            Transporteurs = (1 << 28) | (1 << 29),

            [EnumMember]
            User = (1 << 28) | (1 << 30)
        }
        public enum Vitalite
        {
            Mauvaise,
            Faible,
            Bonne
        }
        /// <summary>
        /// Extension on Age that returns the same numbers as the Description attributes. Any value
        /// outside the nine members, such as (Age)42, reaches the throw.
        /// </summary>
        public static double GetAge(this Age age)
        {
            switch (age)
            {
                case Age.Zero:
                    return 0;
                case Age.UnMois:
                    return 30;
                case Age.SixMois:
                    return 180;
                case Age.UnAn:
                    return 365;
                case Age.TroisAns:
                    return 1095;
                case Age.SixAns:
                    return 2190;
                case Age.DixAns:
                    return 3650;
                case Age.QuinzeAns:
                    return 5475;
                case Age.QuinzePlus:
                    return 99999;
            }

            throw new NotSupportedException();
        }
    }
}
