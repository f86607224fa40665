// Stand-in for the Xamarin.Essentials package: Connectivity, read from this machine's network interfaces and the device stand-in's airplane mode.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Internet as soon as one network interface is up. The loopback counts (Linux reports it with
    /// an unknown state while it works): the app's server may run on this machine.
    /// </summary>
    public static class Connectivity
    {
        private static readonly object _verrou = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _connectivityChanged;
        private static SynchronizationContext _contexte;
        private static bool _offline;

        /// <summary>
        /// The phone's airplane mode (set by the device stand-in): no network access. A change
        /// raises ConnectivityChanged, as on the phone.
        /// </summary>
        public static bool Offline
        {
            get => _offline;
            set
            {
                if (_offline != value)
                {
                    _offline = value;
                    NetworkAvailabilityChanged(null, null);
                }
            }
        }

        public static NetworkAccess NetworkAccess
        {
            get
            {
                bool interfaceActive = NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up
                    || (i.NetworkInterfaceType == NetworkInterfaceType.Loopback && i.OperationalStatus == OperationalStatus.Unknown));
                return interfaceActive && !_offline ? NetworkAccess.Internet : NetworkAccess.None;
            }
        }

        /// <summary>
        /// Raised when the machine's network availability changes, on the synchronization context of
        /// the first subscriber (the UI thread when a page subscribes), else on the thread that saw it.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (_verrou)
                {
                    if (_connectivityChanged == null)
                    {
                        _contexte = SynchronizationContext.Current;
                        NetworkChange.NetworkAvailabilityChanged += NetworkAvailabilityChanged;
                    }
                    _connectivityChanged += value;
                }
            }
            remove
            {
                lock (_verrou)
                {
                    _connectivityChanged -= value;
                    if (_connectivityChanged == null)
                    {
                        NetworkChange.NetworkAvailabilityChanged -= NetworkAvailabilityChanged;
                    }
                }
            }
        }

        private static void NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            var args = new ConnectivityChangedEventArgs(NetworkAccess);
            var contexte = _contexte;
            if (contexte != null)
            {
                contexte.Post(_ => _connectivityChanged?.Invoke(null, args), null);
            }
            else
            {
                _connectivityChanged?.Invoke(null, args);
            }
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }
}
