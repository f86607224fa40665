/*
 * Generic response envelope with an Id read from the XML element NumeroDeReponse, a message, error
 * code, date, status and success flag, and a typed list read from an XML array named object.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Models;
using Newtonsoft.Json;
using Autofac;
using System.Xml.Serialization;

namespace Melreza.Core.Models
{
    public class CeriseResponseEntity<T> : BaseEntity, IHasPrimaryKey<string>
    {
        [PrimaryKey]
        [XmlElement("NumeroDeReponse")]
        public string Id { get; set; }
        public string Message { get; set; }
        public string ErrorCode { get; set; }
        public DateTime Date { get; set; }
        public string Status { get; set; }
        public bool Success { get; set; }
        /// <summary>
        /// SQLite ignores this list, so stored rows do not keep its items.
        /// </summary>
        [Ignore]
        [XmlArray("object")]
        public List<T> ObjectList { get; set; }
    }
}
