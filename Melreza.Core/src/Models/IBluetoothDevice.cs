/*
 * Describes a Bluetooth device. Name and preferred service are settable, while address, bond
 * state, type, class values, id and the service list are read-only. Icon returns a string.
 */
using SyneRex.CoreShared.Common.Enum;
using System;
using System.Collections.Generic;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Models
{
    public interface IBluetoothDevice
    {
        string Name { get; set; }
        string Address { get; }
        Guid PreferedService { get; set; }
        Enumerator.BluetoothBond BondedState { get; }

        string DeviceType{ get; }
        string DeviceClass { get; }
        string MainDeviceClass { get; }
        Guid Id { get; }
        List<string> ServiceList { get; }

        string Icon();
    }
}
