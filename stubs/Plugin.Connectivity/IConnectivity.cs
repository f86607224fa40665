// Stand-in for the Xam.Plugin.Connectivity package: the IConnectivity contract and ConnectionType.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }

        IEnumerable<ConnectionType> ConnectionTypes { get; }

        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }

    public enum ConnectionType
    {
        WiFi,
        Desktop,
        Other
    }
}
