using System;
using System.Collections.Generic;
using System.IO;
using Calviria.Services;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Repeater
{
    /// <summary>
    /// HSTRP header: the magic "2B" (0x32 0x42), the version (0x00), the type flags, the sequence
    /// number (2 bytes big-endian) and, when the type has the Option flag, options of
    /// [bit 7 = more options follow, bits 0-6 = code][length][data]. Only the magic and the type
    /// and option codes are in the code; the rest of the layout follows the service frame, which
    /// is big-endian outside radio control.
    /// </summary>
    public class HSTRPHeader
    {
        public const byte Magic0 = 0x32;
        public const byte Magic1 = 0x42;
        public const byte Version = 0x00;

        public HSTRPType Type { get; set; }
        public ushort SequenceNumber { get; set; }
        public Dictionary<HSTRPHeaderOption, byte[]> Options { get; private set; }

        public HSTRPHeader(HSTRPType type, ushort sequenceNumber)
        {
            Type = type;
            SequenceNumber = sequenceNumber;
            Options = new Dictionary<HSTRPHeaderOption, byte[]>();
        }

        public static bool IsMagicNumber(byte first, byte second)
        {
            return first == Magic0 && second == Magic1;
        }
    }

    /// <summary>
    /// One HSTRP datagram: the header and, for a data packet, one service message as Payload.
    /// Control packets (connect, heartbeat, ack, close, reject) carry a null payload.
    /// </summary>
    public class HSTRPPacket
    {
        public HSTRPHeader Header { get; private set; }
        public object Payload { get; private set; }

        public HSTRPPacket(HSTRPHeader header, object payload)
        {
            Header = header;
            Payload = payload;
        }
    }

    /// <summary>
    /// Writes and reads HSTRP datagrams; the payload goes through the service layer frame.
    /// An unknown or corrupt service frame gives a packet with a null payload.
    /// </summary>
    public class HSTRPPacketSerializer
    {
        readonly CalviriaServiceLayerSerializer serviceSerializer = new CalviriaServiceLayerSerializer();

        public byte[] Serialize(HSTRPPacket packet)
        {
            using (var stream = new MemoryStream())
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                var header = packet.Header;
                var type = header.Options.Count > 0 ? header.Type | HSTRPType.Option : header.Type & ~HSTRPType.Option;
                writer.Write(new[] { HSTRPHeader.Magic0, HSTRPHeader.Magic1, HSTRPHeader.Version, (byte)type });
                writer.Write(header.SequenceNumber);
                int left = header.Options.Count;
                foreach (var option in header.Options)
                {
                    writer.Write((byte)((byte)option.Key | (--left > 0 ? 0x80 : 0)));
                    writer.Write((byte)option.Value.Length);
                    writer.Write(option.Value);
                }
                if (packet.Payload != null)
                    serviceSerializer.Serialize(packet.Payload, stream);
                return stream.ToArray();
            }
        }

        public HSTRPPacket Unserialize(byte[] data)
        {
            if (data.Length < 6 || !HSTRPHeader.IsMagicNumber(data[0], data[1]))
                throw new ArgumentException("not an HSTRP packet");
            var type = (HSTRPType)data[3];
            var header = new HSTRPHeader(type & ~HSTRPType.Option, (ushort)(data[4] << 8 | data[5]));
            int offset = 6;
            bool more = (type & HSTRPType.Option) != 0;
            while (more)
            {
                if (offset + 2 > data.Length || offset + 2 + data[offset + 1] > data.Length)
                    throw new ArgumentException("truncated HSTRP option");
                more = (data[offset] & 0x80) != 0;
                var value = new byte[data[offset + 1]];
                Array.Copy(data, offset + 2, value, 0, value.Length);
                header.Options[(HSTRPHeaderOption)(data[offset] & 0x7F)] = value;
                offset += 2 + value.Length;
            }
            object payload = offset < data.Length ? serviceSerializer.Unserialize(data, offset, data.Length - offset) : null;
            return new HSTRPPacket(header, payload);
        }
    }
}
