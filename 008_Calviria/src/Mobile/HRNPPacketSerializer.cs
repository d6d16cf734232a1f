using System;
using System.IO;
using Calviria.Services;

namespace Calviria.Mobile
{
    /// <summary>
    /// HRNP datagrams: the 12-byte header, then one service frame for Data. HRNPHeader gives the
    /// fields; their byte order, what Length covers and the checksum are not in the code. Here
    /// every 16-bit field is big-endian, Length counts the whole datagram, and the checksum is
    /// the IP one: the ones' complement of the ones'-complement sum of the datagram's 16-bit
    /// words with the checksum field zero. The radio stand-in frames the same way.
    /// </summary>
    public class HRNPPacketSerializer
    {
        readonly CalviriaServiceLayerSerializer serviceSerializer = new CalviriaServiceLayerSerializer();

        public byte[] Serialize(byte block, HRNPOpCode opCode, byte sourceId, ushort packetNumber, object payload)
        {
            var body = payload == null ? new byte[0] : serviceSerializer.Serialize(payload);
            var data = new byte[HRNPHeader.HeaderSizeInBytes + body.Length];
            var header = HRNPHeader.BuildHeaderForTransmission(block, opCode, sourceId, packetNumber, (ushort)data.Length, 0);
            data[0] = header.HeaderID;
            data[1] = header.Version;
            data[2] = header.Block;
            data[3] = (byte)header.OpCode;
            data[4] = header.SourceID;
            data[5] = header.DestID;
            Put(data, 6, packetNumber);
            Put(data, 8, header.Length);
            Array.Copy(body, 0, data, HRNPHeader.HeaderSizeInBytes, body.Length);
            Put(data, 10, Checksum(data));
            return data;
        }

        /// <summary>
        /// The header of a well-formed datagram, with its service message (null when there is
        /// none or it is unknown); a wrong header id, length or checksum throws.
        /// </summary>
        public HRNPHeader Unserialize(byte[] data, out object payload)
        {
            if (data.Length < HRNPHeader.HeaderSizeInBytes || data[0] != HRNPHeader.ExpectedHeaderID)
                throw new InvalidDataException("not an HRNP packet");
            var header = new HRNPHeader(data[0], data[1], data[2], (HRNPOpCode)data[3], data[4], data[5], Get(data, 6), Get(data, 8), Get(data, 10));
            if (header.Length != data.Length)
                throw new InvalidDataException("HRNP length " + header.Length + " but " + data.Length + " bytes");
            var copy = (byte[])data.Clone();
            Put(copy, 10, 0);
            if (Checksum(copy) != header.Checksum)
                throw new InvalidDataException("HRNP checksum mismatch");
            payload = data.Length > HRNPHeader.HeaderSizeInBytes ? serviceSerializer.Unserialize(data, HRNPHeader.HeaderSizeInBytes, data.Length - HRNPHeader.HeaderSizeInBytes) : null;
            return header;
        }

        static ushort Checksum(byte[] data)
        {
            uint sum = 0;
            for (int i = 0; i < data.Length; i += 2)
                sum += (uint)(data[i] << 8 | (i + 1 < data.Length ? data[i + 1] : 0));
            while (sum > 0xFFFF)
                sum = (sum & 0xFFFF) + (sum >> 16);
            return (ushort)~sum;
        }

        static void Put(byte[] data, int offset, ushort value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        static ushort Get(byte[] data, int offset)
        {
            return (ushort)(data[offset] << 8 | data[offset + 1]);
        }
    }
}
