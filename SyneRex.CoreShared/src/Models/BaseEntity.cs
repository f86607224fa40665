/*
 * Abstract base holding sync flags, a transmit state and a When timestamp, all skipped by
 * XmlSerializer; When is set to local time at construction, not UTC.
 */
using System;
using System.Xml.Serialization;
using SyneRex.CoreShared.Common.Enum;

namespace SyneRex.CoreShared.Models
{
    public abstract class BaseEntity : IBaseEntity
    {
        [XmlIgnore]
        public bool Received { get; set; }
        
        [XmlIgnore]
        public bool IsSynchronized { get; set; }

        [XmlIgnore]
        public DateTime When { get; set; }
        
        [XmlIgnore]
        public Enumerator.TransmitState TransmitState { get; set; }

        public BaseEntity()
        {
            When = DateTime.Now;
        }
    }
}
