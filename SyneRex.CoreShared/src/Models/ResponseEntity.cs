/*
 * Generic reply record that SQLite stores under the int Id, which XML names NumeroDeReponse;
 * ObjectList, the payload written as an XML array named object, is skipped by SQLite.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SQLite;

namespace SyneRex.CoreShared.Models
{
    public class ResponseEntity<T> : BaseEntity, IHasPrimaryKey<int>
    {
        [PrimaryKey]
        [XmlElement("NumeroDeReponse")]
        public int Id { get; set; }

        public string Message { get; set; }

        public DateTime Date { get; set; }

        public string Status { get; set; }

        public bool Success { get; set; }

        [Ignore]
        [XmlArray("object")]
        public List<T> ObjectList { get; set; }
    }
}
