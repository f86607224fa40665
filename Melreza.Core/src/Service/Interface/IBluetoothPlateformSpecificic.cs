using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melreza.Core.Service.Interface
{
    /// <summary>
    /// Plaform Specific Impletemntation of Bluetooth
    /// </summary>
    public interface IBluetoothPlateformSpecificic
    {
        /// <summary>
        /// Return the current boolean state of the serial port listener
        /// </summary>
        /// <returns>true if listening</returns>
        bool IsListening();

        /// <summary>
        /// List All pair bluetooth device
        /// </summary>
        /// <returns></returns>
        List<IBluetoothDevice> BluetoothDeviceList();

        /// <summary>
        /// Common  CancellationTokenSource
        /// </summary>
        CancellationTokenSource CancellationToken { get; }

        /// <summary>
        ///  Start -Connect - Listen endlessly to a bluetooth device named by name  until cancel is call
        /// </summary>
        /// <param name="name">Bluetooth device Name- not case sensitive</param>
        /// <param name="sleepTime">Thread Task Delay to optimize battery</param>
        /// <param name="readAsCharArray">
        ///  true   read data as adn array- Best for blueblu
        ///  false  read data as String- Best for Stick NFC
        /// </param>
        void Start(string name, int sleepTime, bool readAsCharArray);

        /// <summary>
        /// Cancel the service   using  Common  CancellationTokenSource
        /// </summary>
        void Cancel();

        /// <summary>
        /// Return the latest ErrorCode
        /// </summary>
        Enumerator.SerialBluetoothError ErrorCode { get; }

        /// <summary>
        /// Return the latest StateCode
        /// </summary>
        Enumerator.SerialBluetoothState StateCode { get; }

        /// <summary>
        /// The latest result, could be either Stick code or BlueBlu
        /// </summary>
        string Data { get; }

        /// <summary>
        /// When the service return an Error Code
        /// </summary>
        event EventHandler WhenErrorHappened;

        /// <summary>
        /// When the Serial port returned a response
        /// </summary>
        event EventHandler WhenHasRedSomething;

        /// <summary>
        ///When the service update state
        /// </summary>
        event EventHandler WhenStateIsChanging;

        /// <summary>
        /// List all  detected  bluetooth service supported by Blueplay
        /// </summary>
        /// <returns>The service</returns>
        List<IBluetoothDevice> AllFlexDevice();

        /// <summary>
        /// Open Blue Tooth Setting to enable and pair device
        /// </summary>
        void OpenSetting();
    }
}
