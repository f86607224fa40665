/*
 * Defines the exception raised for Bluetooth adapter failures, with the three standard Exception
 * constructors each passing straight to the base class.
 */
using System;

namespace SyneRex.CoreShared.Common.CustomException
{
    public class BluetoothAdapterException : System.Exception
    {
        public BluetoothAdapterException() : base()
        {
        }

        public BluetoothAdapterException(string message) : base(message)
        {
        }

        public BluetoothAdapterException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
