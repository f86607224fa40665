/*
 * A row in DataBaseInfoEntity with a string key, an install date and two integer version numbers;
 * the constructor sets nothing.
 */
using System;
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("DataBaseInfoEntity")]
    public class DataBaseInfoEntity : BaseEntity, IHasPrimaryKey<string>
    {
        [PrimaryKey]
        public string Id { get; set; }

        public DateTime InstallDate { get; set; }

        public int Version { get; set; }

        public int AppVersion { get; set; }

        public DataBaseInfoEntity()
        {
        }
    }
}
