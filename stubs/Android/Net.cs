// Stand-in for Android.Net (Mono.Android): network state read from this machine's network
// interfaces; a wired or wireless interface that is up stands for Wi-Fi, a point-to-point one for
// mobile data.
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class ConnectivityManager
    {
        public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
        {
            NetworkInterfaceType[] types = networkType == ConnectivityType.Wifi
                ? new[] { NetworkInterfaceType.Ethernet, NetworkInterfaceType.Wireless80211, NetworkInterfaceType.GigabitEthernet }
                : new[] { NetworkInterfaceType.Ppp, NetworkInterfaceType.Wwanpp, NetworkInterfaceType.Wwanpp2 };
            bool connected = NetworkInterface.GetAllNetworkInterfaces()
                .Any(n => n.OperationalStatus == OperationalStatus.Up && types.Contains(n.NetworkInterfaceType));
            return new NetworkInfo(connected);
        }
    }

    public class NetworkInfo
    {
        internal NetworkInfo(bool connected)
        {
            IsConnected = connected;
        }

        public bool IsConnected { get; }
    }

    public class Uri
    {
        readonly string uri;

        Uri(string uri)
        {
            this.uri = uri;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return uri;
        }
    }
}
