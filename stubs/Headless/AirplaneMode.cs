// Stands in for the phone's airplane mode: the connectivity plugins see no network and the app's
// HTTP requests fail, as they do with the phone's radios off.
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Headless
{
    public static class AirplaneMode
    {
        private static readonly IWebProxy _proxy = HttpClient.DefaultProxy;
        private static Socket _ferme;

        /// <summary>
        /// On: no connection for Plugin.Connectivity and Xamarin.Essentials (which raises
        /// ConnectivityChanged), and each HTTP client made from now on goes through a proxy port
        /// that refuses connections. Off: all as before.
        /// </summary>
        public static void Set(bool on)
        {
            if (on && _ferme == null)
            {
                // Bound and never listened on: a connection to it is refused.
                _ferme = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _ferme.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            }

            HttpClient.DefaultProxy = on ? new WebProxy("http://127.0.0.1:" + ((IPEndPoint)_ferme.LocalEndPoint).Port) : _proxy;
            Plugin.Connectivity.CrossConnectivity.Offline = on;
            Xamarin.Essentials.Connectivity.Offline = on;
        }
    }
}
