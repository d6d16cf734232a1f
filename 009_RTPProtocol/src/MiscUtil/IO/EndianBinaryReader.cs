using System;
using System.IO;
using MiscUtil.Conversion;

namespace MiscUtil.IO
{
    /// <summary>
    /// Reads values in the converter's byte order from the stream. Running out of data in a value
    /// throws EndOfStreamException.
    /// </summary>
    public class EndianBinaryReader
    {
        private readonly EndianBitConverter bitConverter;
        private readonly Stream stream;

        public EndianBinaryReader(EndianBitConverter bitConverter, Stream stream)
        {
            this.bitConverter = bitConverter;
            this.stream = stream;
        }

        public byte ReadByte()
        {
            int value = stream.ReadByte();
            if (value < 0) throw new EndOfStreamException();
            return (byte)value;
        }

        /// <summary>
        /// Returns fewer bytes than asked for when the stream ends first.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            int read = 0;
            for (int n; read < count && (n = stream.Read(bytes, read, count - read)) > 0; )
                read += n;
            if (read < count)
                Array.Resize(ref bytes, read);
            return bytes;
        }

        public ushort ReadUInt16() { return (ushort)ReadValue(2); }
        public uint ReadUInt32() { return (uint)ReadValue(4); }

        private ulong ReadValue(int byteCount)
        {
            byte[] bytes = ReadBytes(byteCount);
            if (bytes.Length < byteCount) throw new EndOfStreamException();
            return bitConverter.FromBytes(bytes, 0, byteCount);
        }
    }
}
