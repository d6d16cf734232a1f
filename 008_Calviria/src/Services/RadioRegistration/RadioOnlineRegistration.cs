/*
 * Registration messages for radios coming online. Each carries the radio's IPv4 address as four
 * raw bytes in network order, and the answer adds a result byte. Each nested Serializer gives its
 * base the RadioRegistration module and its own opcode.
 */
using System.IO;
using System.Net;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioRegistration
{
    /// <summary>
    /// A radio registers online: the body is its IPv4 address, as in RadioOfflineRequest.
    /// </summary>
    public class RadioOnlineRegistrationRequest
    {
        public IPAddress RadioIp { get; private set; }

        public RadioOnlineRegistrationRequest(IPAddress radioIp)
        {
            RadioIp = radioIp;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioOnlineRegistrationRequest>
        {
            public Serializer() : base(CalviriaModule.RadioRegistration, (ushort)ServiceOpCode.RadioOnlineRegistrationRequest) { }

            public override void Serialize(RadioOnlineRegistrationRequest obj, Stream stream)
            {
                stream.Write(obj.RadioIp.GetAddressBytes(), 0, 4);
            }

            public override RadioOnlineRegistrationRequest Unserialize(Stream stream)
            {
                // The big-endian setting has no effect on ReadBytes, which returns the bytes in
                // stream order; a 4-byte array makes an IPv4 address.
                return new RadioOnlineRegistrationRequest(new IPAddress(new EndianBinaryReader(EndianBitConverter.Big, stream).ReadBytes(4)));
            }
        }
    }

    /// <summary>
    /// Answers a registration: the radio's IPv4 address, then one result byte (0x00 accepted), as in
    /// RadioOnlineStatusCheckAnswer.
    /// </summary>
    public class RadioOnlineRegistrationAnswer
    {
        public IPAddress RadioIp { get; private set; }
        public bool Success { get; private set; }

        public RadioOnlineRegistrationAnswer(IPAddress radioIp, bool success)
        {
            RadioIp = radioIp;
            Success = success;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioOnlineRegistrationAnswer>
        {
            public Serializer() : base(CalviriaModule.RadioRegistration, (ushort)ServiceOpCode.RadioOnlineRegistrationAnswer) { }

            public override void Serialize(RadioOnlineRegistrationAnswer obj, Stream stream)
            {
                stream.Write(obj.RadioIp.GetAddressBytes(), 0, 4);
                // 0x00 for accepted and 0x01 otherwise, after the 4 address bytes, for a 5-byte
                // body.
                stream.WriteByte((byte)(obj.Success ? 0x00 : 0x01));
            }

            public override RadioOnlineRegistrationAnswer Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var radioIp = new IPAddress(reader.ReadBytes(4));
                // The address is read before the result byte to match the write order, and any
                // non-zero result byte reads as not accepted.
                return new RadioOnlineRegistrationAnswer(radioIp, reader.ReadByte() == 0x00);
            }
        }
    }
}
