/*
 * Defines the four text-message payloads (private and group texts and their acknowledgements),
 * each a read-only record with a nested serializer built from the text-message service code and
 * its own op code. Every serializer writes its fields in declaration order through a big-endian
 * writer that goes straight to the stream, and reads them back in that same order, so both methods
 * of a pair must change together. The two transmissions end in UTF-16LE text with no length
 * prefix. Their readers therefore take everything left in the stream as text, which needs a
 * seekable stream positioned at the body's first byte.
 */
using System.IO;
using System.Net;
using System.Text;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.TextMessaging
{
    /// <summary>
    /// A text to one radio: sequence id (4 bytes big-endian), destination and source IPv4, then
    /// the text in UTF-16LE to the end of the body (the encoding ChannelAliasRequest uses).
    /// </summary>
    public class PrivateMessageTransmission
    {
        /// <summary>
        /// PrivateMessageAck begins with these same three fields in the same order and byte layout.
        /// </summary>
        public uint SequenceId { get; private set; }
        public IPAddress DestinationIp { get; private set; }
        public IPAddress SourceIp { get; private set; }
        public string TextMessage { get; private set; }

        /// <summary>
        /// Stores the values as given, without checks; Serialize later needs both addresses and the
        /// text to be non-null.
        /// </summary>
        public PrivateMessageTransmission(uint sequenceId, IPAddress destinationIp, IPAddress sourceIp, string textMessage)
        {
            SequenceId = sequenceId;
            DestinationIp = destinationIp;
            SourceIp = sourceIp;
            TextMessage = textMessage;
        }

        public class Serializer : CalviriaPayloadSerializer<PrivateMessageTransmission>
        {
            /// <summary>
            /// Hands the base the service code and op code for this payload, narrowed from the
            /// enums to a byte and a ushort.
            /// </summary>
            public Serializer() : base((byte)ServiceCode.TextMessageProtocol, (ushort)ServiceOpCode.PrivateMessageTransmission) { }

            public override void Serialize(PrivateMessageTransmission obj, Stream stream)
            {
                // Every multi-byte integer goes out most significant byte first, e.g. sequence id
                // 258 is written 00 00 01 02.
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                writer.Write(obj.SequenceId);
                // For an IPv4 address GetAddressBytes gives its four bytes in network order,
                // a.b.c.d as a, b, c, d; the reader takes exactly four per address.
                writer.Write(obj.DestinationIp.GetAddressBytes());
                writer.Write(obj.SourceIp.GetAddressBytes());
                // GetBytes on Encoding.Unicode writes no byte-order mark, two bytes per BMP
                // character: "Hi" becomes 48 00 69 00, so that whole body is 4 + 4 + 4 + 4 = 16
                // bytes.
                writer.Write(Encoding.Unicode.GetBytes(obj.TextMessage));
            }

            public override PrivateMessageTransmission Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var sequenceId = reader.ReadUInt32();
                // ReadBytes comes back short when the body ends early, and IPAddress then rejects
                // an array that is not 4 or 16 bytes long with an ArgumentException.
                var destination = new IPAddress(reader.ReadBytes(4));
                var source = new IPAddress(reader.ReadBytes(4));
                // The text runs to the end of the stream: for a 16-byte body the position here is
                // 12, so 4 bytes are read and decode to two characters; an empty remainder gives
                // an empty string.
                var text = Encoding.Unicode.GetString(reader.ReadBytes((int)(stream.Length - stream.Position)));
                return new PrivateMessageTransmission(sequenceId, destination, source, text);
            }
        }
    }

    /// <summary>
    /// Acknowledges a private text: sequence id, destination and source IPv4, then the result byte.
    /// </summary>
    public class PrivateMessageAck
    {
        public uint SequenceId { get; private set; }
        public IPAddress DestinationIp { get; private set; }
        public IPAddress SourceIp { get; private set; }
        public TmsResultCode ResultCode { get; private set; }

        public PrivateMessageAck(uint sequenceId, IPAddress destinationIp, IPAddress sourceIp, TmsResultCode resultCode)
        {
            SequenceId = sequenceId;
            DestinationIp = destinationIp;
            SourceIp = sourceIp;
            ResultCode = resultCode;
        }

        public class Serializer : CalviriaPayloadSerializer<PrivateMessageAck>
        {
            public Serializer() : base((byte)ServiceCode.TextMessageProtocol, (ushort)ServiceOpCode.PrivateMessageAck) { }

            public override void Serialize(PrivateMessageAck obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                writer.Write(obj.SequenceId);
                writer.Write(obj.DestinationIp.GetAddressBytes());
                writer.Write(obj.SourceIp.GetAddressBytes());
                // The result code goes out as one byte, so only the low byte of its enum value
                // survives.
                writer.Write((byte)obj.ResultCode);
            }

            public override PrivateMessageAck Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var sequenceId = reader.ReadUInt32();
                var destination = new IPAddress(reader.ReadBytes(4));
                var source = new IPAddress(reader.ReadBytes(4));
                // The cast accepts any byte, even one that names no TmsResultCode member; a
                // missing result byte throws EndOfStreamException.
                return new PrivateMessageAck(sequenceId, destination, source, (TmsResultCode)reader.ReadByte());
            }
        }
    }

    /// <summary>
    /// A text to a group: sequence id, group id (4 bytes big-endian each), source IPv4, then the
    /// text in UTF-16LE to the end of the body.
    /// </summary>
    public class GroupMessageTransmission
    {
        public uint SequenceId { get; private set; }
        public uint GroupId { get; private set; }
        public IPAddress SourceIp { get; private set; }
        public string TextMessage { get; private set; }

        public GroupMessageTransmission(uint sequenceId, uint groupId, IPAddress sourceIp, string textMessage)
        {
            SequenceId = sequenceId;
            GroupId = groupId;
            SourceIp = sourceIp;
            TextMessage = textMessage;
        }

        public class Serializer : CalviriaPayloadSerializer<GroupMessageTransmission>
        {
            public Serializer() : base((byte)ServiceCode.TextMessageProtocol, (ushort)ServiceOpCode.GroupMessageTransmisson) { }

            public override void Serialize(GroupMessageTransmission obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                writer.Write(obj.SequenceId);
                // The group id takes the place of the private layout's destination address,
                // another four big-endian bytes, so the text again starts at byte 12.
                writer.Write(obj.GroupId);
                writer.Write(obj.SourceIp.GetAddressBytes());
                writer.Write(Encoding.Unicode.GetBytes(obj.TextMessage));
            }

            public override GroupMessageTransmission Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var sequenceId = reader.ReadUInt32();
                var groupId = reader.ReadUInt32();
                var source = new IPAddress(reader.ReadBytes(4));
                // As in the private text, whatever follows the 12-byte header is the text.
                var text = Encoding.Unicode.GetString(reader.ReadBytes((int)(stream.Length - stream.Position)));
                return new GroupMessageTransmission(sequenceId, groupId, source, text);
            }
        }
    }

    /// <summary>
    /// Acknowledges a group text: sequence id, group id, then the result byte.
    /// </summary>
    public class GroupMessageAck
    {
        /// <summary>
        /// Named differently from SequenceId, but it fills the same first four bytes as in the
        /// other payloads.
        /// </summary>
        public uint SequenceNumber { get; private set; }
        public uint GroupId { get; private set; }
        public TmsResultCode Result { get; private set; }

        public GroupMessageAck(uint sequenceNumber, uint groupId, TmsResultCode result)
        {
            SequenceNumber = sequenceNumber;
            GroupId = groupId;
            Result = result;
        }

        public class Serializer : CalviriaPayloadSerializer<GroupMessageAck>
        {
            public Serializer() : base((byte)ServiceCode.TextMessageProtocol, (ushort)ServiceOpCode.GroupMessageAck) { }

            public override void Serialize(GroupMessageAck obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                writer.Write(obj.SequenceNumber);
                writer.Write(obj.GroupId);
                // The whole acknowledgement is 4 + 4 + 1 = 9 bytes.
                writer.Write((byte)obj.Result);
            }

            public override GroupMessageAck Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var sequenceNumber = reader.ReadUInt32();
                var groupId = reader.ReadUInt32();
                // A body shorter than 9 bytes makes the reader throw EndOfStreamException.
                return new GroupMessageAck(sequenceNumber, groupId, (TmsResultCode)reader.ReadByte());
            }
        }
    }
}
