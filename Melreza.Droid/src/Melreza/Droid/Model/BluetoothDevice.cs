/*
 * Holds one paired Bluetooth device's details for the shared layer. The Android Bluetooth service
 * fills it from the adapter's bonded list, and Icon picks an image file by matching text in the
 * device name.
 */
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Models;
using System;
using System.Collections.Generic;
using BluetoothBond = SyneRex.CoreShared.Common.Enum.Enumerator.BluetoothBond;

namespace Melreza.Droid.Model
{

    public class BluetoothDevice : IBluetoothDevice
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public Guid PreferedService { get; set; }
        public BluetoothBond BondedState { get; internal set; }
        public string DeviceType { get; internal set; }
        public string DeviceClass { get; internal set; }
        public string MainDeviceClass { get; internal set; }
        /// <summary>
        /// Set once in the constructor to a fresh Guid, so two objects built for the same device
        /// get different ids.
        /// </summary>
        public Guid Id { get; }

        public List<string> ServiceList { get;
            internal set; }

        public BluetoothDevice()
        {
            Id = Guid.NewGuid();
            ServiceList = new List<string>();
        }

        /// <summary>
        /// Upper-cases Name and tests "LPR" before "420", so a name containing both gets lpr.png;
        /// any other name falls through to bluetooth.png.
        /// </summary>
        public string Icon()
        {
            if (Name.ToUpper().Contains("LPR"))
            {
                return "lpr.png";
            }
            else if (Name.ToUpper().Contains("420"))
            {
                return "quatrecentvingt.png";
            }
            return "bluetooth.png";
        }
    }
}
