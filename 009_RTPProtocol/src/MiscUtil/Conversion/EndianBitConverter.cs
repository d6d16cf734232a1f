namespace MiscUtil.Conversion
{
    /// <summary>
    /// Puts integers into bytes, and takes them out, in one fixed byte order whatever the machine's.
    /// </summary>
    public abstract class EndianBitConverter
    {
        public static LittleEndianBitConverter Little { get; } = new LittleEndianBitConverter();
        public static BigEndianBitConverter Big { get; } = new BigEndianBitConverter();

        public abstract Endianness Endianness { get; }

        /// <summary>
        /// Writes the low byteCount bytes of value into buffer from index.
        /// </summary>
        public void CopyBytes(ulong value, int byteCount, byte[] buffer, int index)
        {
            for (int i = 0; i < byteCount; i++)
            {
                int at = Endianness == Endianness.LittleEndian ? index + i : index + byteCount - 1 - i;
                buffer[at] = (byte)(value >> (8 * i));
            }
        }

        public byte[] GetBytes(ushort value)
        {
            byte[] bytes = new byte[2];
            CopyBytes(value, 2, bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Reads byteCount bytes from buffer at index as an unsigned value.
        /// </summary>
        public ulong FromBytes(byte[] buffer, int index, int byteCount)
        {
            ulong value = 0;
            for (int i = 0; i < byteCount; i++)
            {
                int at = Endianness == Endianness.LittleEndian ? index + i : index + byteCount - 1 - i;
                value |= (ulong)buffer[at] << (8 * i);
            }
            return value;
        }
    }

    public sealed class LittleEndianBitConverter : EndianBitConverter
    {
        public override Endianness Endianness { get { return Endianness.LittleEndian; } }
    }

    public sealed class BigEndianBitConverter : EndianBitConverter
    {
        public override Endianness Endianness { get { return Endianness.BigEndian; } }
    }
}
