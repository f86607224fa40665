/*
 * Describes one app release in ReleaseEntity: bundle, version code and name, code name, release
 * date, whether it is in production, and a MinDBVersion number.
 */
using System;
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("ReleaseEntity")]
    public class ReleaseEntity : BaseEntity, IHasPrimaryKey<int>
    {
        public int Id { get; set; }
        public int BundleId { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
        public string CodeName { get; set; }
        public DateTime ReleaseDate { get; set; }
        public bool IsInProd { get; set; }
        public int MinDBVersion { get; set; }
    }
}
