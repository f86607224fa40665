using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models.Notification.SubEntity;
using SQLite;

namespace Melreza.Core.Models.Notification
{
    /// <summary>
    /// Représente une notification de type ICA (Interchanges commerciaux d'animaux).
    /// </summary>    
    [Table("FoodChainNotification")]
    public class FoodChainNotification : SanitraceNotification, IHasPrimaryKey<Guid>
    {
        #region Properties   
        ///<summary>
        /// Code de l'origine (univers) dans laquelle le melreza était élevé.
        ///Valeur défaut LA
        ///Valeurs possibles:
        ///- BIO: Biologique
        ///- RZS: Sous cahier des charges (Lait Reblochon)
        ///- LA: Aucun cahier des charges
        ///- LAB: Label
        ///- LRP: Lait des restaurants privés
        ///- LRH: Lait restaurants et hopitaux
        ///- PAC: PAC
        ///- ASG: Assurance grippe
        ///- AEX: Lait de montagne AOC
        ///</summary>
        public string ORIG_CDE { get; set; }

        ///<summary>
        ///Liste des traitements subit par le melreza (voir /Common/Constant/Constant.cs
        ///- 'ABO' : Antibiotique,
        ///- 'CIT' : Cobalt/iode thérapie,
        ///- 'HF' : Hormone femelle,
        ///- 'HH' : Hormone hermaphrodite,
        ///- 'HM' : Hormone male,
        ///- 'OU' : Oligo-éléments,
        ///- 'PHY' : Phytosanitaire,
        ///- 'PRM' : Prémix,
        ///- 'PRO' : Probiotique,
        ///- 'PSY' : Psychotrope,
        ///- 'TAN' : Tranquillisant,
        ///- 'TDN' : Traitement non recommandé,
        ///- 'TDR' : Traitement recommandé,
        ///- 'VEC' : Vitamine Eff. Cons,
        ///- 'VEP' : Vitamine Eff. Prod
        ///</summary>
        [Ignore]
        public List<Treatment> TreatmentList { get; set; }
        ///<summary>
        ///Régime ecossaise (pas sur ?)
        ///</summary>
        public bool ISP_FLG { get; set; }
        ///<summary>
        ///Véhicule identifié et certifié sûr
        ///0 : Non lavé
        ///1 : Lavé à l'eau
        ///2 : Netoyé aux produits spéciaux
        ///3:4 : Scelé (plombé)
        ///</summary>
        public bool VRV_IDN_CRD_FLG { get; set; }

        #endregion


        /// <summary>
        /// Constructeur
        /// </summary>
        public FoodChainNotification() : base()
        {
            // Overrides the notification type; the list also receives a new empty instance here.
            NOTP_CDE = "FCI";
            TreatmentList = new List<Treatment>();
        }


        /// <summary>
        /// This copy constructor does not call the parameterless one, so MessageList,
        /// ComplementaryDataList, Preneur and CreationDate keep only whatever the base constructor
        /// sets.
        /// </summary>
        public FoodChainNotification(FoodChainNotification notification) {

            ORIG_CDE = notification.ORIG_CDE;
            ISP_FLG = notification.ISP_FLG;
            VRV_IDN_CRD_FLG = notification.VRV_IDN_CRD_FLG;
            Id = System.Guid.NewGuid();
            // The party and facility lists are shared with the source by reference, so editing one
            // notification also changes the other.
            PartyList = notification.PartyList;
            FacilityList = notification.FacilityList;
            // Animals and treatments are not copied; the new notification starts with empty lists
            // for both.
            AnimalList = new List<Animal>();
            NotificationStatus = SyneRex.CoreShared.Common.Enum.Enumerator.NotificationStatus.Waiting;
            REF_NBR = "GetSanitraceIdFromLocalDb";
            // Overwritten further down by the source's NOTP_CDE, so "FCI" stays only if the source
            // value is FCI as well.
            NOTP_CDE = "FCI";  //FCI or FSI
            TreatmentList = new List<Treatment>();
            DonneurOrdre_Nom = notification.DonneurOrdre_Nom;
            DonneurOrdre_NumeroOperateur = notification.DonneurOrdre_NumeroOperateur;
            CTRY_CDE_TO = notification.CTRY_CDE_TO;
            CTRY_CDE_FRM = notification.CTRY_CDE_FRM;
            CRF_NBR = notification.CRF_NBR;
            EXT_REF_NBR = notification.EXT_REF_NBR;
            CMN = notification.CMN;
            DOC_NBR = notification.DOC_NBR;
            TASB_CDE = notification.TASB_CDE;
            LIC_PLT = notification.LIC_PLT;
            UNL_DTE = notification.UNL_DTE;
            ANM_CNT = notification.ANM_CNT;
            ANSB_CDE = notification.ANSB_CDE;
            ANTP_CDE = notification.ANTP_CDE;
            RCV_DTE = notification.RCV_DTE;
            OCR_DTE = notification.OCR_DTE;
            NOKD_CDE = notification.NOKD_CDE;
            NOTP_CDE = notification.NOTP_CDE;
            OperateurNumber = notification.OperateurNumber;
        }
        /// <summary>
        /// MemberwiseClone copies every field; the lists are then replaced so the clone never
        /// shares them with the source.
        /// </summary>
        public virtual object Clone() {
            var clone = (FoodChainNotification)this.MemberwiseClone();
            clone.TreatmentList = new List<Treatment>();
            clone.AnimalList = new List<Animal>();
            // Throws if ComplementaryDataList, FacilityList or PartyList is null on the source.
            clone.ComplementaryDataList = new List<ComplementaryDataEntity>(this.ComplementaryDataList.Select((c) => { return c.Clone(); }));
            clone.FacilityList = new List<Facility>(this.FacilityList.Select((f) => { return  new Facility(f); }));
            clone.PartyList = new List<Party>(this.PartyList.Select((p) => { return new Party(p); }));
            // A new Id is required, otherwise saving the clone would hit the source's primary key.
            clone.Id = System.Guid.NewGuid();
            return clone;
        }
    }
}
