/*
 * Converts RTPPacket objects to and from the RFC 3550 wire layout. Serialize writes the two packed
 * flag bytes, sequence number, timestamp, SSRC, contributing sources, optional extension and
 * payload through a big-endian writer. Unserialize walks the same fields in the same order,
 * tracking a byte offset so the payload can be copied straight out of the array.
 */
using System;
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;
using RTPProtocol.RTPHeader;

namespace RTPProtocol
{
    /// <summary>
    /// Writes and reads RTP packets in network byte order (RFC 3550 section 5).
    /// </summary>
    public class RTPSerializer
    {
        public void Serialize(RTPPacket packet, Stream stream)
        {
            RTPFixedHeader header = packet.Header;
            var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
            // The version goes in the top two bits, then padding, extension and the CSRC count in
            // the low four, e.g. two CSRCs plus an extension give 0x80 | 0x10 | 2 = 0x92. The
            // extension bit follows packet.Extension, not header.Extension.
            writer.Write((byte)(RTPFixedHeader.Version << 6 | (header.Padding ? 0x20 : 0) | (packet.Extension != null ? 0x10 : 0) | header.CSRC.Length));
            // The marker is the top bit and the payload type is masked to seven bits, so a marked
            // type 0 gives 0x80.
            writer.Write((byte)((header.Marker ? 0x80 : 0) | header.PayloadType & 0x7F));
            writer.Write(header.SequenceNumber);
            writer.Write(header.Timestamp);
            writer.Write(header.SSRC);
            foreach (uint csrc in header.CSRC)
                writer.Write(csrc);
            if (packet.Extension != null)
            {
                writer.Write(packet.Extension.ProfileDefined);
                writer.Write(packet.Extension.LengthIn32BitWords);
                writer.Write(packet.Extension.Data);
            }
            writer.Write(packet.Audio);
        }

        /// <summary>
        /// Throws when the bytes are not a whole version 2 packet.
        /// </summary>
        public RTPPacket Unserialize(byte[] bytes)
        {
            var reader = new EndianBinaryReader(EndianBitConverter.Big, new MemoryStream(bytes));
            byte first = reader.ReadByte();
            if (first >> 6 != RTPFixedHeader.Version)
                throw new InvalidDataException("not an RTP version 2 packet");
            byte second = reader.ReadByte();
            var header = new RTPFixedHeader
            {
                Padding = (first & 0x20) != 0,
                Extension = (first & 0x10) != 0,
                Marker = (second & 0x80) != 0,
                PayloadType = (byte)(second & 0x7F),
                SequenceNumber = reader.ReadUInt16(),
                Timestamp = reader.ReadUInt32(),
                SSRC = reader.ReadUInt32(),
                CSRC = new uint[first & 0x0F],
            };
            for (int i = 0; i < header.CSRC.Length; i++)
                header.CSRC[i] = reader.ReadUInt32();

            // The offset is just past the CSRC list: 12 fixed bytes plus 4 per CSRC, e.g. 20 with
            // two.
            int offset = 12 + 4 * header.CSRC.Length;
            RTPExtensionHeader extension = null;
            if (header.Extension)
            {
                ushort profile = reader.ReadUInt16();
                ushort words = reader.ReadUInt16();
                extension = new RTPExtensionHeader(profile, words, reader.ReadBytes(4 * words));
                offset += 4 + 4 * words;
            }
            // With the padding flag set, the last byte counts the padding bytes that end the
            // packet, itself included; they are cut from the payload.
            int padding = header.Padding ? bytes[bytes.Length - 1] : 0;
            // A 172-byte packet with no CSRCs, no extension and no padding leaves 160 payload
            // bytes. A truncated extension pushes the offset past the end, so the check below
            // throws.
            int length = bytes.Length - offset - padding;
            if (length < 0)
                throw new InvalidDataException("RTP packet shorter than its headers and padding");
            byte[] audio = new byte[length];
            Array.Copy(bytes, offset, audio, 0, length);
            return new RTPPacket(header, extension, audio);
        }
    }
}
