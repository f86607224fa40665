/*
 * A pending outbound message stored in QueueEntity: an address and an XML body, keyed by a Guid
 * and stamped with the local time it was queued.
 */
using System;
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("QueueEntity")]
    public class QueueEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public DateTime AddedDate { get; set; }

        public string Adresse { get; set; }

        public string Xml { get; set; }

        /// <summary>
        /// Sets all four columns, so a new entry is ready to insert.
        /// </summary>
        public QueueEntity(string adresse, string xml)
        {
            this.Id = Guid.NewGuid();
            this.AddedDate = DateTime.Now;
            this.Xml = xml;
            this.Adresse = adresse;
        }

        /// <summary>
        /// The parameterless form lets SQLite-net build instances when it reads rows; it leaves
        /// every field at its default.
        /// </summary>
        public QueueEntity()
        {
        }
    }
}
