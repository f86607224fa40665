/*
 * Holds one deal as a SQLite row and maps its state to display values. Its columns cover the
 * parties, dates, price, AnimalCount and the DealState and DealType enums, while members marked
 * Ignore exist only in memory. SetSateVisualAsset picks a status text, an image file name and a
 * theme color from DealState, and it calls GetTypeString to label most states by DealType.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Melreza.Core.Models.Deal
{
    [Table("DealEntity")]
    public class DealEntity : BaseEntity, IHasPrimaryKey<Guid>, ISearchableOperation
    {
        #region content
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Operation_id { get; set; }
        public DateTime Date { get; set; }
        public string Party_seller { get; set; }
        public string Party_buyer { get; set; }
        public string Snun_cde { get; set; }
        public string IntentionVenteStatus_id { get; set; }
        public string UniteProduction { get; set; }
        public bool isElec { get; set; }
        #endregion
        #region Content enrichied
        /// <summary>
        /// Only these string ids are columns. The FavoriEntity objects next to them are marked
        /// Ignore and are not set by the constructor, so they stay null until assigned.
        /// </summary>
        public string BuyerId { get; set; }
        [Ignore]
        public FavoriEntity Buyer { get; set; }
        public string SellerId { get; set; }
        [Ignore]
        public FavoriEntity Seller { get; set; }
        public string TransporterId { get; set; }
        [Ignore]
        public FavoriEntity Transporter { get; set; }
        #endregion
        #region Contextuel
        public DateTime SaleDate { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Not stored. AnimalCount is the persisted figure, and nothing here keeps it in step with
        /// AnimalList.
        /// </summary>
        [Ignore]
        public List<MelrezaEntity> AnimalList { get; set; }
        [Ignore]
        public List<DealMelrezaEntity> DealMelrezaList { get; set; }
        public int AnimalCount { get; set; }
        public Enumerator.DealState DealState { get; set; }
        public string SellerFacilityId { get; set; }
        public string BuyerFacilityId { get; set; }
        public Guid TransportId { get; set; }
        public int IntegerId { get; set; }
        public double Price { get; set; }
        public Enumerator.PushNotificationState PushNotificationState { get; set; }
        public string LicensePlate { get; set; }
        /// <summary>
        /// Left out of XML serialization only. SQLite still stores it, and GetTypeString reads it.
        /// </summary>
        [XmlIgnore]
        public Enumerator.DealType DealType { get; set; }
        public string AuthorId { get; set; }
        //Transporter specific
        public bool ShouldNotifyTransporter { get; set; }
        #endregion Contextuel

        /// <summary>
        /// Gives each new deal a fresh Guid key and stamps CreationDate, SaleDate and Date in local
        /// time, reading DateTime.Now separately for each. PurchaseDate stays at DateTime.MinValue.
        /// Both lists are created empty so callers can add to them without null checks.
        /// </summary>
        public DealEntity()
        {
            Id = Guid.NewGuid();
            CreationDate = DateTime.Now;
            SaleDate = DateTime.Now;
            Date = DateTime.Now;
            AnimalList = new List<MelrezaEntity>();
            DealMelrezaList = new List<DealMelrezaEntity>();
        }
        /// <summary>
        /// Fills its three out values in three passes: an error fallback, then a switch on the
        /// exact DealState, then bit tests that can override the switch.
        /// </summary>
        internal void SetSateVisualAsset(out Color color, out string image, out string status)
        {
            status = Localisation.AppResources.TransportStatusError;
            image = "notok.png";
            color = Common.Scheme.Theme.Red;

            // Matches exact values only, so a DealState holding two flags skips every case and
            // keeps the fallback unless a bit test below applies. Unknown gets its own label, and
            // the other cases use GetTypeString.
            switch (this.DealState)
            {
                case Enumerator.DealState.Unknown:
                    status = Localisation.AppResources.LabelUnknown;
                    image = "unknown.png";
                    color = Common.Scheme.Theme.Gray;
                    break;
                case Enumerator.DealState.RequestSent:
                    status = this.GetTypeString();
                    image = "waiting.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
                case Enumerator.DealState.RequestTransmitted:
                    status = this.GetTypeString();
                    image = "waiting.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
                case Enumerator.DealState.RequestCanceled:
                    status = this.GetTypeString();
                    image = "canceled.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
                case Enumerator.DealState.RequestReceive:
                    status = this.GetTypeString();
                    image = "demandetransport.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
                case Enumerator.DealState.RequestValidated:
                    status = this.GetTypeString();
                    image = "ok.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
                case Enumerator.DealState.RequestNotValidated:
                    status = this.GetTypeString();
                    image = "notok.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
                case Enumerator.DealState.RequestDenied:
                    status = this.GetTypeString();
                    image = "notok.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
                case Enumerator.DealState.RequestTransporterValidated:
                    status = this.GetTypeString();
                    image = "notok.png";
                    color = Common.Scheme.Theme.Blue;
                    break;
            }

            // Overrides the switch: any state sharing a bit with RequestSent or RequestTransmitted
            // ends as waiting.png and BlueGreen and returns before the Validated test. For
            // example, a plain RequestSent first gets Blue from its case, then BlueGreen here.
            if ((this.DealState & (Enumerator.DealState.RequestSent | Enumerator.DealState.RequestTransmitted)) != 0)
            {
                status = this.GetTypeString();
                image = "waiting.png";
                color = Common.Scheme.Theme.BlueGreen;
                return;
            }

            // Any remaining state with the RequestValidated bit becomes ok.png and Green,
            // replacing the Blue from its case. Other switch results are kept.
            if (this.DealState.HasFlag(Enumerator.DealState.RequestValidated))
            {
                status = this.GetTypeString();
                image = "ok.png";
                color = Common.Scheme.Theme.Green;
            }
        }
        /// <summary>
        /// Checks DemandeTransport, then Achat, then Vente, so a type with several of these flags
        /// takes the first match. It returns null when none is set, and that null becomes the
        /// status text.
        /// </summary>
        private string GetTypeString()
        {
            string typeString = null;
            if (this.DealType.HasFlag(Enumerator.DealType.DemandeTransport))
                typeString = Localisation.AppResources.MenuDemandeTransport;
            else if (this.DealType.HasFlag(Enumerator.DealType.Achat))
                typeString = Localisation.AppResources.LabelAchat;
            else if (this.DealType.HasFlag(Enumerator.DealType.Vente))
                typeString = Localisation.AppResources.LabelVente;

            return typeString;
        }
    }
}
