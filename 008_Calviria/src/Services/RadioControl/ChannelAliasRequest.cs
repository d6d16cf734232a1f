/*
 * Describes a channel alias request for a zone and channel. It is laid out little-endian as one
 * operation byte, two 16-bit numbers and a fixed 32-byte UTF-16 name, which comes to 37 bytes in
 * all.
 */
using System;
using System.IO;
using System.Text;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    public class ChannelAliasRequest
    {
        public byte Operation { get; private set; }
        public ushort ZoneNumber { get; private set; }
        public ushort ChannelNumber { get; private set; }
        public String ChannelName { get; private set; }

        /// <summary>
        /// This short form uses operation 0 and an empty name.
        /// </summary>
        public ChannelAliasRequest(ushort zone, ushort channel) : this((byte)0, zone, channel, "") { }

        public ChannelAliasRequest(byte operation, ushort zoneNumber, ushort channelNumber, string channelName)
        {
            this.Operation = operation;
            this.ZoneNumber = zoneNumber;
            this.ChannelNumber = channelNumber;
            this.ChannelName = channelName;
        }

        public class Serializer : CalviriaPayloadSerializer<ChannelAliasRequest>
        {
            public Serializer() : base(0x2, 0x131) { }

            public override void Serialize(ChannelAliasRequest request, Stream stream)
            {
                var writer = new EndianBinaryWriter(new LittleEndianBitConverter(), stream);
                writer.Write(request.Operation);
                writer.Write(request.ZoneNumber);
                writer.Write(request.ChannelNumber);
                // The radio only supports 16 unicode characters.
                var name = request.ChannelName ?? "";
                var nameBytes = new byte[32];
                // Names longer than 16 characters are cut to 16. Shorter names leave the rest of
                // the buffer zero, so "Ch1" fills 6 bytes and 26 stay zero.
                Encoding.Unicode.GetBytes(name, 0, Math.Min(name.Length, 16), nameBytes, 0);
                writer.Write(nameBytes);
            }

            public override ChannelAliasRequest Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(new LittleEndianBitConverter(), stream);
                var op = reader.ReadByte();
                var zone = reader.ReadUInt16();
                var channel = reader.ReadUInt16();
                // All 32 bytes are decoded, so any zero padding comes back as trailing NUL
                // characters in the alias.
                var alias = System.Text.Encoding.Unicode.GetString(reader.ReadBytes(32));

                return new ChannelAliasRequest(op, zone, channel, alias);
            }
        }
    }
}
