/*
 * Describes one row of the SQLite AuditEntity table: an exception text with the time it happened,
 * the class, method and parameters involved, the user and free-form custom data.
 */
using System;
using SQLite;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using SyneRex.CoreShared.Logger;

namespace Melreza.Core.Models
{
    [Table("AuditEntity")]
    public class AuditEntity : BaseEntity, IHasPrimaryKey<int>
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Exception { get; set; }
        public DateTime EventDate { get; set; }
        public string MethodName { get; set; }
        public string Parameters { get; set; }
        public string ClassName { get; set; }
        public string UserId { get; set; }
        public string CustomData { get; set; }
    }
}
