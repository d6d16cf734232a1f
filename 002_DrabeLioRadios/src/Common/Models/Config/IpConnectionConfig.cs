/*
 * Holds an IP endpoint for a radio connection that cannot change after construction and is checked
 * once in the constructor: the address must be non-blank and parse as an IP address, and the port
 * must not be negative. The caller's address string is stored, not the parsed value.
 */
using System;
using DrabeLio.Radios.Common.Models.Config;

using IPAddress = ValneTia.Networking.IPAddress;

namespace DrabeLio.Radios.Common.Models.Config
{
    public class IpConnectionConfig : IConnectionConfig
    {
        private string _ipAddress;
        public string IpAddress
        {
            get { return _ipAddress; }
            private set { _ipAddress = value; }
        }

        private int _port;
        public int Port
        {
            get { return _port; }
            private set { _port = value; }
        }

        public IpConnectionConfig(string ipAddress, int port)
        {
            if (string.IsNullOrWhiteSpace(ipAddress)) throw new ArgumentNullException("ipAddress");

            IPAddress address;
            if (!IPAddress.TryParse(ipAddress, out address)) throw new ArgumentException("The IP address provided is invalid", "ipAddress");

            // Only negative ports throw, so a port of 0 is accepted.
            if (port < 0) throw new ArgumentOutOfRangeException("port", "The port must be greater than 0.");

            this.IpAddress = ipAddress;
            this.Port = port;
        }
    }
}
