// Stand-in for the Xam.Plugin.Connectivity package: CrossConnectivity, network state and reachability read from this machine and the device stand-in's airplane mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();

        /// <summary>
        /// The phone's airplane mode (set by the device stand-in): no connection, no connection
        /// type, no host reachable.
        /// </summary>
        public static bool Offline { get; set; }
    }

    /// <summary>
    /// Connected as soon as one network interface is up. The loopback counts (Linux reports it with
    /// an unknown state while it works): the app's server may run on this machine.
    /// </summary>
    internal class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected => InterfacesActives().Any();

        /// <summary>
        /// One entry per kind of active interface: WiFi for a wireless one, Other for the loopback,
        /// Desktop for the rest (a wired machine).
        /// </summary>
        public IEnumerable<ConnectionType> ConnectionTypes => InterfacesActives()
            .Select(i => i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionType.WiFi
                : i.NetworkInterfaceType == NetworkInterfaceType.Loopback ? ConnectionType.Other
                : ConnectionType.Desktop)
            .Distinct()
            .ToList();

        /// <summary>
        /// Opens a TCP connection to the host on the given port. The host may be given as an address
        /// with a scheme ("https://server/api/"): only its host name is kept, and the port given
        /// here is the one tried. False when the connection fails or takes longer than msTimeout.
        /// </summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (string.IsNullOrWhiteSpace(host) || CrossConnectivity.Offline)
            {
                return false;
            }
            string nomHote = Uri.TryCreate(host, UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host) ? uri.Host : host.Split('/')[0].Split(':')[0];
            using (var client = new TcpClient())
            {
                try
                {
                    var connexion = client.ConnectAsync(nomHote, port);
                    if (await Task.WhenAny(connexion, Task.Delay(msTimeout)) != connexion)
                    {
                        _ = connexion.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                        return false;
                    }
                    await connexion;
                    return client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        private static IEnumerable<NetworkInterface> InterfacesActives()
        {
            return CrossConnectivity.Offline ? Enumerable.Empty<NetworkInterface>() : NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up
                || (i.NetworkInterfaceType == NetworkInterfaceType.Loopback && i.OperationalStatus == OperationalStatus.Unknown));
        }
    }
}
