using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Models;
using Autofac;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Melreza.Core.Models
{
    /// <summary>
    /// One stored app bundle per name, because the Unique constraint rejects a second bundle with
    /// the same name.
    /// </summary>
    [Table("BundleEntity")]
    public class BundleEntity : BaseEntity, IHasPrimaryKey<int>
    {
        [PrimaryKey]
        public int Id { get; set; }
        [Unique]
        public string Name { get; set; }
        /// <summary>
        /// Android / iOS
        /// </summary>
        public string Plateform { get; set; }

        /// <summary>
        /// OTA: True it's not beta application  
        /// </summary>
        public bool IsInProd { get; set; }
        /// <summary>
        /// unique id in AppCenter on internet
        /// </summary>
        public string AppCenterId { get; set; }
        /// <summary>
        /// SQLite-net has no mapping for a list property, so it is ignored when the entity is
        /// stored.
        /// </summary>
        [Ignore]
        public List<ReleaseEntity> ReleaseList { get; set; }
    }
}
