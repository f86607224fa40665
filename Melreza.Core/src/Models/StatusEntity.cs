using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    /// <summary>
    /// Entité des status sanitaire attribué à troupau
    /// </summary>
    public class StatusEntity : BaseEntity, IHasPrimaryKey<string>
    {
        #region Properties
        /// <summary>
        /// L'identifiant est l'identifiant du troupeau
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        /// <summary>
        /// Status BVD parlant
        /// </summary>
        public string BVDString { get; set; }
        /// <summary>
        /// Status de BVD de type :
        ///  - Aucun : N 
        ///  - Indemne : F 
        ///  - Indemne probable : I
        ///  - Indéfini : U 
        /// </summary>
        public string BVD { get; set; }
        /// <summary>
        /// Status IBR parlant
        /// </summary>
        public string IBRString { get; set; }
        /// <summary>
        /// Status de IBR de type :
        ///  - Aucun : N 
        ///  - Indemne : F 
        ///  - Indemne probable : I
        ///  - Indéfini : U 
        /// </summary>
        public string IBR { get; set; }

        /// <summary>
        /// Status IBR antigène  parlant
        /// </summary>
        public string IBRAString { get; set; }

        /// <summary>
        /// Status de IBR Antigène de type :
        ///  - Aucun : N 
        ///  - Indemne : F 
        ///  - Indemne probable : I
        ///  - Indéfini : U 
        /// </summary>
        public string IBRA { get; set; }

        /// <summary>
        /// Status Conclu : F,I,U,L,J,N
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Blocage : O,N
        /// </summary>
        public string BlockingStatus { get; set; }
        /// <summary>
        /// Status d'animaux du troupeau : ACT, SLD, CUL,DIS, SWI 
        /// </summary>
        public string AnimalStatus { get; set; }
        /// <summary>
        /// Status mobilite 
        /// </summary>
        public string ImmobilityStatus { get; set; }
        #endregion

        /// <summary>
        /// Teste si la troupeau est bloqué
        /// </summary>
        internal bool IsBlocked()
        {
            // Blocked when the blocking code is "O" or the animal status is anything other than
            // "ACT"; the empty string set by the constructor therefore counts as blocked.
            return this.BlockingStatus == "O" || this.AnimalStatus != "ACT";
        }

        /// <summary>
        /// Every code starts as an empty string rather than null, so comparisons such as the one in
        /// IsBlocked never meet a null.
        /// </summary>
        public StatusEntity() : base()
        {
            BVDString = "";
            BVD = "";
            IBRString = "";
            IBR = "";
            IBRAString = "";
            IBRA = "";
            Status = "";
            BlockingStatus = "";
            AnimalStatus = "";
            ImmobilityStatus = "";
        }
    }
}
