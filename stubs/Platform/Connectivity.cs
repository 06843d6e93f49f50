// Stand-in for Plugin.Connectivity: whether this machine has a network interface up; a test may set it.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        bool? isConnected;

        // Loopback counts: the app talks to the server on this machine.
        public bool IsConnected
        {
            get => isConnected ?? NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            set => isConnected = value;
        }
    }
}
