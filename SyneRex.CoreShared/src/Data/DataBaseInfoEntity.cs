/*
 * Defines the bookkeeping row stored in SQLite, recording when the database was installed and
 * which build numbers it carries.
 */
using System;
using SyneRex.CoreShared.Models;
using SQLite;

namespace SyneRex.CoreShared.Data
{
    [Table("DataBaseInfoEntity")]
    public class DataBaseInfoEntity : BaseEntity, IHasPrimaryKey<string>
    {
        [PrimaryKey]
        public string Id { get; set; }
        public DateTime InstallDate { get; set; }
        public int Version { get; set; }
        public int AppVersion { get; set; }
    }
}
