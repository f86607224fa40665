/*
 * Sync bookkeeping shared by entities: a synchronized flag, a timestamp and a transmit state.
 */
using SyneRex.CoreShared.Common.Enum;
using System;

namespace SyneRex.CoreShared.Models
{
    public interface IBaseEntity
    {
        bool IsSynchronized { get; set; }
        DateTime When { get; set; }
        Enumerator.TransmitState TransmitState { get; set; }
    }
}
