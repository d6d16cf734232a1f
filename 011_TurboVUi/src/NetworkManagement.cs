using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TurboVUi
{
    /// <summary>
    /// Reads this machine's network adapters and routes; it changes nothing.
    /// </summary>
    public static class NetworkManagement
    {
        /// <summary>
        /// Adapters that are up and have a MAC address (the loopback has none).
        /// </summary>
        public static string[] GetAllNetworkAdapterNames()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.GetPhysicalAddress().GetAddressBytes().Length > 0)
                .Select(n => n.Name).ToArray();
        }

        /// <summary>
        /// The adapter's IPv4 settings and MAC address, or null when there is no such adapter.
        /// </summary>
        public static NetworkInfo GetNetworkSettings(string adapterName)
        {
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => string.Equals(n.Name, adapterName, StringComparison.OrdinalIgnoreCase));
            if (adapter == null)
                return null;
            IPInterfaceProperties props = adapter.GetIPProperties();
            UnicastIPAddressInformation ip = props.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            GatewayIPAddressInformation gateway = props.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
            IPAddress dns = props.DnsAddresses.FirstOrDefault(d => d.AddressFamily == AddressFamily.InterNetwork);
            bool dhcp = false;
            try { dhcp = props.GetIPv4Properties().IsDhcpEnabled; }
            catch (Exception) { }
            var info = new NetworkInfo(dhcp, ip == null ? "" : ip.Address.ToString(), ip == null ? "" : ip.IPv4Mask.ToString(),
                gateway == null ? "" : gateway.Address.ToString(), dns == null ? "" : dns.ToString());
            info.MACAddress = adapter.GetPhysicalAddress().ToString();
            return info;
        }

        /// <summary>
        /// An address and mask that an adapter could take: IPv4, a contiguous mask, not 0.0.0.0;
        /// a gateway, when given, in the same subnet.
        /// </summary>
        /// <summary>
        /// The settings of each adapter whose name or description holds the text (any case).
        /// </summary>
        public static NetworkInfo[] GetMultipleNetworkSettings(string text)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => (n.Name + " " + n.Description).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(n => GetNetworkSettings(n.Name)).Where(i => i != null).ToArray();
        }

        public static bool IsNetworkValid(NetworkInfo info)
        {
            IPAddress ip, mask, gateway;
            if (info == null || !IPAddress.TryParse(info.IpAddress, out ip) || !IPAddress.TryParse(info.SubnetMask, out mask)
                || ip.AddressFamily != AddressFamily.InterNetwork || mask.AddressFamily != AddressFamily.InterNetwork)
                return false;
            uint ipBits = ToUInt(ip), maskBits = ToUInt(mask);
            if (ipBits == 0 || maskBits == 0 || (~maskBits & (~maskBits + 1)) != 0)
                return false;
            if (string.IsNullOrEmpty(info.Gateway))
                return true;
            return IPAddress.TryParse(info.Gateway, out gateway) && gateway.AddressFamily == AddressFamily.InterNetwork
                && (ToUInt(gateway) & maskBits) == (ipBits & maskBits);
        }

        /// <summary>
        /// The IPv4 routes (/proc/net/route).
        /// </summary>
        public static RouteTableRow[] GetRouteTable()
        {
            return File.ReadAllLines("/proc/net/route").Skip(1)
                .Select(line => line.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length > 1)
                .Select(f => new RouteTableRow(new IPAddress(BitConverter.GetBytes(Convert.ToUInt32(f[1], 16)))))
                .ToArray();
        }

        static uint ToUInt(IPAddress address)
        {
            byte[] b = address.GetAddressBytes();
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }
    }

    public class RouteTableRow
    {
        public IPAddress ForwardDest { get; private set; }

        public RouteTableRow(IPAddress forwardDest)
        {
            ForwardDest = forwardDest;
        }
    }
}
