/*
 * Each reader takes count bytes from the reader, decodes them as ASCII and parses them with the
 * invariant culture, so a dot is the decimal point whatever the machine's culture.
 */
using System.Globalization;
using System.Text;
using MiscUtil.IO;

namespace MiscUtil
{
    /// <summary>
    /// Reads numbers written as a fixed count of ASCII characters, such as "045" or "30.5000".
    /// </summary>
    public static class DigitUtil
    {
        public static byte ReadDigitsAsByte(EndianBinaryReader reader, int count)
        {
            // Non-numeric or out-of-range text throws; "300" overflows a byte.
            return byte.Parse(ReadText(reader, count), CultureInfo.InvariantCulture);
        }

        public static ushort ReadDigitsAsUShort(EndianBinaryReader reader, int count)
        {
            return ushort.Parse(ReadText(reader, count), CultureInfo.InvariantCulture);
        }

        public static double ReadDigitsAsDouble(EndianBinaryReader reader, int count)
        {
            return double.Parse(ReadText(reader, count), CultureInfo.InvariantCulture);
        }

        private static string ReadText(EndianBinaryReader reader, int count)
        {
            // Non-ASCII bytes decode as '?', which then fails to parse.
            return Encoding.ASCII.GetString(reader.ReadBytes(count));
        }
    }
}
