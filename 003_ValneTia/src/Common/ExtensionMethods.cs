using System;

namespace ValneTia.Common.ExtensionMethods
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// The bytes from start to the end of the array.
        /// </summary>
        public static byte[] Crop(this byte[] data, int start)
        {
            return data.Crop(start, data.Length - start);
        }

        /// <summary>
        /// A new array of length bytes from start.
        /// </summary>
        public static byte[] Crop(this byte[] data, int start, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, start, result, 0, length);
            return result;
        }
    }
}
