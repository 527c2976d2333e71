// Stand-in for Xam.Plugin.Connectivity (not served by NuGet here): the connection kinds come from
// this machine's network interfaces that are up, and a change of addresses raises
// ConnectivityChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { Cellular, WiFi, Desktop, Other }

    /// <summary>
    /// Unlike the plugin's, these arguments carry nothing, not even IsConnected, so a handler has
    /// to read ConnectionTypes again to learn the new state.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The plugin's interface also offers IsConnected, Bandwidths and reachability checks; this one
    /// has only these two members.
    /// </summary>
    public interface IConnectivity
    {
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> implementation = new Lazy<IConnectivity>(() => new ConnectivityImplementation());

        public static IConnectivity Current => implementation.Value;
    }

    class ConnectivityImplementation : IConnectivity
    {
        event EventHandler<ConnectivityChangedEventArgs> changed;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (changed == null) NetworkChange.NetworkAddressChanged += onaddresschanged;
                changed += value;
            }
            remove
            {
                changed -= value;
                if (changed == null) NetworkChange.NetworkAddressChanged -= onaddresschanged;
            }
        }

        public IEnumerable<ConnectionType> ConnectionTypes
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up
                             && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => kind(n.NetworkInterfaceType))
                    .Distinct()
                    .ToList();
            }
        }

        static ConnectionType kind(NetworkInterfaceType t)
        {
            switch (t)
            {
                case NetworkInterfaceType.Wireless80211: return ConnectionType.WiFi;
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                case NetworkInterfaceType.Ppp: return ConnectionType.Cellular;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.GigabitEthernet: return ConnectionType.Desktop;
                default: return ConnectionType.Other;
            }
        }

        void onaddresschanged(object sender, EventArgs e)
        {
            changed?.Invoke(this, new ConnectivityChangedEventArgs());
        }
    }
}
