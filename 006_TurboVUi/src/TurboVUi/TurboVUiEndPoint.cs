/*
 * Holds an IP address and port parsed from text and compares them by value, so two objects for one
 * gateway match.
 */
using System;
using System.Net;

namespace TurboVUi
{
    /// <summary>
    /// A gateway's address: "ip" or "ip:port" (port 48222 by default). Equal when address and
    /// port are.
    /// </summary>
    public class TurboVUiEndPoint
    {
        public const int DefaultPort = 48222;

        public IPAddress Address { get; private set; }
        public int Port { get; private set; }

        public TurboVUiEndPoint(IPAddress address, int port)
        {
            Address = address;
            Port = port;
        }

        public static TurboVUiEndPoint Parse(string text)
        {
            string[] parts = text.Trim().Split(':');
            int port = parts.Length > 1 ? int.Parse(parts[1]) : DefaultPort;
            return new TurboVUiEndPoint(IPAddress.Parse(parts[0]), port);
        }

        public static bool operator ==(TurboVUiEndPoint a, TurboVUiEndPoint b)
        {
            // ReferenceEquals avoids calling this operator again; null equals only null.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(TurboVUiEndPoint a, TurboVUiEndPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            TurboVUiEndPoint other = obj as TurboVUiEndPoint;
            return !ReferenceEquals(other, null) && other.Address.Equals(Address) && other.Port == Port;
        }

        public override int GetHashCode()
        {
            // Endpoints that Equals calls equal share address and port, so their hashes match.
            return Address.GetHashCode() ^ Port;
        }

        public override string ToString()
        {
            return Address + ":" + Port;
        }
    }
}
