/*
 * Answer to an online-status check for a radio. It is serialized as the radio's four IPv4 address
 * bytes followed by one status byte: 0x00 for online and 0x01 for offline.
 */
using System;
using System.IO;
using System.Net;

namespace Calviria.Services.RadioRegistration
{
    public class RadioOnlineStatusCheckAnswer
    {
        /// <summary>
        /// Wire values of the status byte that follows the address.
        /// </summary>
        public const byte Online = 0x00;
        public const byte Offline = 0x01;

        public IPAddress RadioIp { get; private set; }
        public bool IsOnline { get; private set; }

        public RadioOnlineStatusCheckAnswer(IPAddress radioIp, Boolean isOnline)
        {
            RadioIp = radioIp;
            IsOnline = isOnline;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioOnlineStatusCheckAnswer>
        {
            /// <summary>
            /// Registers this payload with the base serializer under the two identifiers passed to
            /// its constructor.
            /// </summary>
            public Serializer() : base(17, 130) { }

            public override void Serialize(RadioOnlineStatusCheckAnswer obj, System.IO.Stream stream)
            {
                stream.Write(obj.RadioIp.GetAddressBytes(), 0, 4);
                // true is written as Online (0x00) and false as Offline (0x01).
                stream.WriteByte(obj.IsOnline?Online:Offline);
            }

            public override RadioOnlineStatusCheckAnswer Unserialize(System.IO.Stream stream)
            {
                byte[] addr = new byte[4];
                int read = stream.Read(addr, 0, 4);
                // A short read of the address throws before the status byte is touched.
                if (read < 4)
                    throw new System.IO.IOException("stream didn't have ip");

                int r = stream.ReadByte();
                // ReadByte returns -1 at end of stream, so a payload that stops after the address
                // throws here.
                if (r < 0)
                    throw new System.IO.IOException("stream empty");

                IPAddress ip = new IPAddress(addr);
                // Only 0x00 reads as online. Any other byte, such as 0x01 or 0x05, gives false.
                Boolean isOnline = r == Online;

                return new RadioOnlineStatusCheckAnswer(ip, isOnline);
            }
        }
    }
}
