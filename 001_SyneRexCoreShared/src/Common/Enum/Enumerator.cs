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
        /// Each Description holds the same day count that GetAge returns. Change both together.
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
        /// Explicit values 10 to 12. Do not renumber them.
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
            UnUsable
        }
        public enum MelrezaOriginPere
        {
            Unknown = 0,
            Saillie = 1,
            Insemination = 2,
            Manuel = 3,
        }
        public enum BoxUsed
        {
            Velvalin,
            Autre
        }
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
            Cancel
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
        /// This is marked Flags, but the values are not single bits. Bitwise tests such as those in
        /// GetStateVisualAsset therefore match several members, for example Registered (3) =
        /// Unknown | Created.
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
            TransportRequest = 9
        }
        /// <summary>
        /// Single-bit values, so types can be combined and tested with HasFlag.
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
            AnalyseRequest = 16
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
            SaniCommande
        }
        public enum Method
        {
            GET,
            POST,
            DELETE,
            PUT
        }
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
        public enum NotificationStatus
        {
            Wait,
            None,
            Valid,
            NotValid
        }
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
            TransportRequest
        }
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
            Autre
        }
        /// <summary>
        /// SenderNoticed (3) equals NoneNoticedYet | DestinataireNoticed, so HasFlag on these
        /// members overlaps.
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
            TransporterNoticed = 4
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
            IntegerId
        }
        public enum SerialBluetoothError
        {
            NoAdapter,
            AdapterIsDisabled,
            NoDeviceFound,
            DeviceNotInRangeOrTurnedOff,
            ConnectionError
        }
        public enum SerialBluetoothState
        {
            Disabled,
            Enabled,
            Connected,
            Listening
        }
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
            Archived
        }
        public enum TransmitState
        {
            UpToDate,
            ToBeUploaded,
            ToBeDeleted,
            ToBeReviewed
        }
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
        /// Trunk, Branch, Stem and Leaf all equal 60, so they compare equal. Converting 60 back to
        /// a name returns one of them, and which one is not defined.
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
        public enum TypeNaissance
        {
            UNKNOWN,
            NaissanceNormale,
            Avorton,
            MortNeBoucle
        }
        public enum TypeRacial
        {
            Laitier,
            Viandeux,
            Mixte
        }
        [DataContract, Flags]
        public enum UserType
        {
            /// <summary>
            /// Composite of all thirteen single bits (0x1FFF).
            /// </summary>
            [EnumMember]
            ANY = FARM | DEALR | DLRFC | SLGHS | TRNS | VET | OTH | ASMY | PERS | FDTN | MEAT | DRVR | QUAL,

            /// <summary>
            /// Composite of the first five bits: 1 + 2 + 4 + 8 + 16 = 31.
            /// </summary>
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
            QUAL = 1 << 12
        }
        public enum Vitalite
        {
            Mauvaise,
            Faible,
            Bonne
        }
        /// <summary>
        /// Returns the same day counts as the Description attributes on Age. An undefined value
        /// throws NotSupportedException.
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
