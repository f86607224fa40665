/*
 * Connects to a paired Bluetooth device over an RFCOMM socket and raises an event for each
 * non-empty text line it reads. Start runs Loop on a thread-pool task. Loop retries every
 * sleepTime milliseconds until CancellationToken is cancelled: it finds a bonded device whose name
 * contains the given text, opens the socket and reads lines. Progress is reported through
 * StateCode and ErrorCode, which SwitchState and SwitchErrorState change and announce only when
 * the value differs. Cancel, IsListening and the list methods read and write the same adapter,
 * device, socket and codes as the loop thread, with no locking.
 */
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.Models;
using Melreza.Core.Service.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SerialBluetoothError = SyneRex.CoreShared.Common.Enum.Enumerator.SerialBluetoothError;
using SerialBluetoothState = SyneRex.CoreShared.Common.Enum.Enumerator.SerialBluetoothState;
using BluetoothBond = SyneRex.CoreShared.Common.Enum.Enumerator.BluetoothBond;

namespace Melreza.Droid.Services
{
    public class BluetoothPlateformSpecificic : IBluetoothPlateformSpecificic
    {
        /// <summary>
        /// Null until Loop first runs. Loop creates a new source on every run, so a Cancel issued
        /// before that point does not stop the new loop.
        /// </summary>
        public CancellationTokenSource CancellationToken { get; private set; }

        /// <summary>
        /// Raised with the SerialBluetoothError value as sender and null event args.
        /// </summary>
        public event EventHandler WhenErrorHappened;

        /// <summary>
        /// Last non-empty line read from the socket; it is also passed as the sender of
        /// WhenHasRedSomething.
        /// </summary>
        public string Data { get; private set; }

        public SerialBluetoothError ErrorCode { get; private set; }

        public SerialBluetoothState StateCode { get; private set; }

        public event EventHandler WhenStateIsChanging;
        /// <summary>
        /// Sender is the line read, as a string, with null args; handlers run on the loop's
        /// background thread.
        /// </summary>
        public event EventHandler WhenHasRedSomething;

        private BluetoothAdapter _adapter;
        private BluetoothDevice _device;
        private BluetoothSocket _socket;




        public BluetoothPlateformSpecificic()
        {
            _adapter = BluetoothAdapter.DefaultAdapter;
            SetResetStateCode();
        }
        /// <summary>
        /// Sets StateCode directly without raising WhenStateIsChanging, so listeners are not told
        /// of this reset.
        /// </summary>
        private void SetResetStateCode()
        {
            StateCode = _adapter.IsEnabled ? SerialBluetoothState.Acquiring : SerialBluetoothState.Shutdown;
        }

        /// <summary>
        /// Signals the loop to stop and closes the socket. Closing makes a read blocked in Loop
        /// throw, which lets the loop see the cancellation even while it waits for data.
        /// </summary>
        public void Cancel()
        {
            CancellationToken?.Cancel();

            // StateCode is reset only when a socket existed.
            if (_socket != null)
            {
                SetResetStateCode();
                _socket.Close();
                _socket = null;
            }
        }

        /// <summary>
        /// Returns at once. The loop runs in the background, and Start neither waits for it nor
        /// surfaces its exceptions.
        /// </summary>
        public void Start(string name, int sleepTime = 200, bool readAsCharArray = false)
        {

            Task.Run(async () =>
            {
                // Uses the same fixed service UUID that AllFlexDevice filters on.
                return Loop(name, sleepTime, readAsCharArray, "00001101-0000-1000-8000-00805F9B34FB");
            });
        }

        private async Task Loop(string name, int sleepTime, bool readAsCharArray, string serviceId)
        {
            // Clears the device and socket left by any earlier run.
            _device = null;
            _socket = null;

            // start loop
            CancellationToken = new CancellationTokenSource();
            while (!CancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Waits sleepTime milliseconds (200 by default) before every attempt, so a
                    // missing adapter or device is retried about five times a second.
                    Thread.Sleep(sleepTime);


                    // Check adapter
                    if (_adapter == null)
                    {
                        SwitchErrorState(SerialBluetoothError.NoAdapter);
                        continue;
                    }
                    if (!_adapter.IsEnabled)
                    {
                        SwitchErrorState(SerialBluetoothError.Disabled);
                        continue;
                    }

                    SwitchState(SerialBluetoothState.Acquiring);
                    // Check devices
                    foreach (var d in _adapter.BondedDevices)
                    {
                        // Picks the first bonded device whose name contains name, ignoring case;
                        // for example "lpr" matches "Scanner-LPR 12". Once found, _device is not
                        // cleared on later passes, so if nothing matches on a retry, the earlier
                        // device is used again.
                        if (d.Name.ToUpper().IndexOf(name.ToUpper()) >= 0)
                        {
                            _device = d;
                            break;
                        }
                    }
                    if (_device == null)
                    {
                        SwitchErrorState(SerialBluetoothError.PairedDeviceListEmpty);
                        continue;
                    }

                    // Open Streams
                    var UUID = Java.Util.UUID.FromString(serviceId);
                    // Closes the socket from a previous pass before creating a new one, so retries
                    // after a read error do not leave sockets open.
                    _socket?.Close();
                    _socket = _device.CreateRfcommSocketToServiceRecord(UUID);
                    if (_socket != null)
                    {
                        // Connect blocks until connected and throws an IOException on failure; the
                        // catch turns that into SocketClosedOrBroken, and the loop retries.
                        _socket.Connect();
                        if (!_socket.IsConnected)
                        {
                            continue;
                        }
                        SwitchState(SerialBluetoothState.Ready);

                        // A buffered reader lets ReadLineAsync return whole lines split on line
                        // terminators.
                        var sr = new Java.IO.InputStreamReader(_socket.InputStream);
                        var buffer = new Java.IO.BufferedReader(sr);

                        // start devices
                        while (!CancellationToken.IsCancellationRequested)
                        {
                            // Raises the state event only on the first pass, since the state stays
                            // Listening afterwards.
                            SwitchState(SerialBluetoothState.Listening);

                            {
                                string line = await buffer.ReadLineAsync();
                                // A null line means the stream has ended, so the inner loop exits
                                // and the outer loop reconnects.
                                if (line == null)
                                {
                                    break;
                                }
                                // Empty lines are dropped, so Data always holds the last non-empty
                                // line.
                                if (line.Length > 0)
                                {
                                    Data = line;
                                    WhenHasRedSomething?.Invoke(Data, null);
                                }

                            }

                            Thread.Sleep(sleepTime);
                            // On a lost connection, Cancel stops both loops and resets StateCode.
                            if (!_socket.IsConnected)
                            {
                                Cancel();
                            }
                        }
                    }
                    else
                        SwitchErrorState(SerialBluetoothError.SocketIsNull);

                }
                catch (Java.IO.IOException)
                {
                    // Reported only when it differs from the current ErrorCode; the outer loop
                    // then retries after the next sleep.
                    SwitchErrorState(SerialBluetoothError.SocketClosedOrBroken);
                }
                catch (Exception ex)
                {
                    // Any other exception is posted to the reporting service resolved from
                    // AppContainer, without awaiting, and the loop retries.
                    AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                }
            }
        }

        /// <summary>
        /// Raises WhenErrorHappened before storing the new code, so a handler reading ErrorCode
        /// still sees the previous value. Loop never resets ErrorCode after a successful
        /// connection, so an error that repeats later is not raised again.
        /// </summary>
        private void SwitchErrorState(SerialBluetoothError error)
        {
            if (ErrorCode != error)
            {

                // Call event onErrorChanged
                var e = WhenErrorHappened;
                // Checks a local copy of the delegate, so a handler removed on another thread
                // between the check and the call cannot leave a null delegate to invoke.
                if (e != null)
                {
                    e(error, null);
                }
                ErrorCode = error;
            }
        }
        /// <summary>
        /// Same pattern as SwitchErrorState: handlers still see the old StateCode during the call.
        /// </summary>
        private void SwitchState(SerialBluetoothState state)
        {
            if (StateCode != state)
            {
                // Call event onStateChanged
                var e = WhenStateIsChanging;
                if (e != null)
                {
                    e(state, null);
                }
                StateCode = state;
            }
        }




        /// <summary>
        /// Maps each bonded device to a Model.BluetoothDevice. Type and class values are turned
        /// into their enum names, and the Android bond state is cast to the shared enum by numeric
        /// value. Uses its own local adapter rather than the field.
        /// </summary>
        public List<IBluetoothDevice> BluetoothDeviceList()
        {
            var _adapter = BluetoothAdapter.DefaultAdapter;

            // Get list of paired device
            var bondedDevice = _adapter.BondedDevices.ToList();

            // Create list of IBluetoothDevice (sharelayer) with paired device
            List<IBluetoothDevice> list = new List<IBluetoothDevice>();
            foreach (var d in bondedDevice)
            {
                // ServiceList stays null whenever GetUuids returns null.
                var u=d.GetUuids();

                list.Add(new Model.BluetoothDevice()
                {
                    Name = d.Name,
                    Address = d.Address,
                    DeviceType = d.Type.ToString(),
                    MainDeviceClass = d.BluetoothClass.MajorDeviceClass.ToString(),
                    DeviceClass=d.BluetoothClass.DeviceClass.ToString(),

                    BondedState = (BluetoothBond)d.BondState,
                    ServiceList=u?.Select(u => u.Uuid.ToString()).ToList()
                });
            }

            if (!list.Any())
            {
                // Sets ErrorCode directly, without raising WhenErrorHappened.
                ErrorCode = SerialBluetoothError.PairedDeviceListEmpty;
            }
            return list;
        }

        public List<IBluetoothDevice> AllFlexDevice()
        {
            var list = BluetoothDeviceList();
            // Keeps only devices whose service list contains the UUID Start connects with,
            // compared upper-cased. Devices with a null ServiceList are dropped, because the
            // null-conditional yields null.
            list = list.Where(d => d.ServiceList?.FirstOrDefault(s => s.ToUpper() == "00001101-0000-1000-8000-00805F9B34FB") != null).ToList();
            if (!list.Any())
            {
                ErrorCode = SerialBluetoothError.PairedDeviceListEmpty;
            }
            return list;
        }

        /// <summary>
        /// True only when the loop has reached Listening and holds a connected socket. Otherwise it
        /// silently resets StateCode to Acquiring or Shutdown from the adapter state, which can
        /// overwrite a state the loop has just set.
        /// </summary>
        public bool IsListening()
        {
            var isListening = (StateCode == SerialBluetoothState.Listening && _device != null && _socket?.IsConnected == true);
            if (!isListening)
                SetResetStateCode();
            return isListening;
        }

        public void OpenSetting()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
            // NewTask is needed because the settings screen is started from the application
            // context, not an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }
        /// <summary>
        /// Raises WhenHasRedSomething without a device, prefixing numba with fourteen zeros; for
        /// example "42" gives "0000000000000042". Data is not changed.
        /// </summary>
        public void TestEvent(string numba)
        {
            WhenHasRedSomething?.Invoke("00000000000000"+ numba, null);

        }

    }

}
