/*
 * Names the two byte orders: little-endian and big-endian.
 */
namespace MiscUtil.Conversion
{
    public enum Endianness
    {
        LittleEndian,
        BigEndian,
    }
}
