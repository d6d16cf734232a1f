/*
 * Notice that a radio is going offline, identified only by its IP address. On the wire the payload
 * is exactly four address bytes, with no status or length field.
 */
using System.IO;
using System.Net;

namespace Calviria.Services.RadioRegistration
{
    /// <summary>
    /// Radio is going offline.
    /// </summary>
    public class RadioOfflineRequest
    {
        public IPAddress RadioIp { get; private set; }

        public RadioOfflineRequest(IPAddress radioIp)
        {
            RadioIp = radioIp;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioOfflineRequest>
        {
            /// <summary>
            /// Registers this payload with the base serializer under the two identifiers passed to
            /// its constructor.
            /// </summary>
            public Serializer() : base(17, 1) {}

            public override void Serialize(RadioOfflineRequest obj, System.IO.Stream stream)
            {
                // GetAddressBytes returns the address in network byte order, and only the first
                // four of those bytes are written.
                byte[] addr = obj.RadioIp.GetAddressBytes();
                stream.Write(addr, 0, 4);
            }

            public override RadioOfflineRequest Unserialize(System.IO.Stream stream)
            {
                byte[] addr = new byte[4];

                // A single Read returning fewer than four bytes is treated as a missing address
                // and throws IOException.
                int read = stream.Read(addr, 0, 4);
                if (read != addr.Length)
                    throw new System.IO.IOException("stream did not have ip address");

                return new RadioOfflineRequest(new IPAddress(addr));
            }
        }
    }
}
