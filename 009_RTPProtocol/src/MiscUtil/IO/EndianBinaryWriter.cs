using System.IO;
using MiscUtil.Conversion;

namespace MiscUtil.IO
{
    /// <summary>
    /// Writes values in the converter's byte order straight to the stream, with no buffering, so
    /// callers may move the stream's position and write to it themselves between calls.
    /// </summary>
    public class EndianBinaryWriter
    {
        private readonly EndianBitConverter bitConverter;
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[8];

        public EndianBinaryWriter(EndianBitConverter bitConverter, Stream stream)
        {
            this.bitConverter = bitConverter;
            this.stream = stream;
        }

        public void Write(byte value) { stream.WriteByte(value); }
        public void Write(byte[] value) { stream.Write(value, 0, value.Length); }
        public void Write(short value) { WriteValue((ulong)value, 2); }
        public void Write(ushort value) { WriteValue(value, 2); }
        public void Write(int value) { WriteValue((ulong)value, 4); }
        public void Write(uint value) { WriteValue(value, 4); }

        private void WriteValue(ulong value, int byteCount)
        {
            bitConverter.CopyBytes(value, byteCount, buffer, 0);
            stream.Write(buffer, 0, byteCount);
        }
    }
}
