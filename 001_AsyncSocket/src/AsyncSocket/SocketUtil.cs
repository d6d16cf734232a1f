/*
 * Static helpers for the byte-level wire format. A PacketHeader struct is marshalled to and from
 * raw bytes through a pinned buffer. Objects are converted with BinaryFormatter, and payloads are
 * gzip-compressed or decompressed with GZipStream.
 */
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;

namespace AsyncSocket
{
    public class SocketUtil
    {
        public static PacketHeader GetPacketHeaderFromBytes(byte[] bytes)
        {
            // Pinning keeps the array fixed in memory while PtrToStructure reads from its address;
            // the handle is freed right after.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            PacketHeader stuff = (PacketHeader)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(PacketHeader));
            handle.Free();
            return stuff;
        }

        /// <summary>
        /// must have same or LESS members as the object you are using to Deserialize - newer members are OK
        /// </summary>
        public static byte[] GetBytesFromPacketHeader(PacketHeader ph)
        {
            // The array is sized to the marshalled size of the struct, which can differ from its
            // managed layout.
            byte[] bytes = new byte[Marshal.SizeOf(ph)];

            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            Marshal.StructureToPtr(ph, handle.AddrOfPinnedObject(), false);
            handle.Free();
            return bytes;
        }

        public static object Deserialize(byte[] data)
        {
            object deserializedObj;
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            using (MemoryStream stream1 = new MemoryStream(data))
            {
                deserializedObj = binaryFormatter.Deserialize(stream1);
            }

            return deserializedObj;
        }

        public static byte[] Serialize(object obj)
        {
            byte[] data;
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                binaryFormatter.Serialize(memoryStream, obj);
                memoryStream.Seek(0, SeekOrigin.Begin);
                data = memoryStream.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Replaces data only when gzip makes it smaller. For example, 100 bytes that compress to
        /// 120 stay unchanged and false is returned, so the caller must track whether the payload
        /// is compressed.
        /// </summary>
        public static bool Compress(ref byte[] data)
        {
            MemoryStream memoryStream = new MemoryStream();
            GZipStream compressionStream = new GZipStream(memoryStream, CompressionMode.Compress, false);
            compressionStream.Write(data, 0, data.Length);
            // Closing the GZipStream flushes the final compressed block into memoryStream before
            // ToArray reads it.
            compressionStream.Close();
            byte[] compressed = memoryStream.ToArray();
            if (compressed.Length < data.Length)
            {
                data = compressed;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// buff is only a scratch chunk for reads; a caller can pass one in to reuse it, and when
        /// it is null a 2000-byte array is allocated.
        /// </summary>
        public static byte[] Decompress(byte[] data, byte[] buff)
        {
            MemoryStream memoryStream = new MemoryStream(data);
            GZipStream decompressStream = new GZipStream(memoryStream, CompressionMode.Decompress, false);
            MemoryStream resultStream = new MemoryStream();

            if (buff == null)
            {
                buff = new byte[2000];
            }

            int bytesRead = -1;
            bytesRead = decompressStream.Read(buff, 0, buff.Length);
            // Read returns 0 at the end of the gzip data, which ends the copy loop.
            while (bytesRead > 0)
            {
                resultStream.Write(buff, 0, bytesRead);
                bytesRead = decompressStream.Read(buff, 0, buff.Length);
            }
            decompressStream.Close();
            return resultStream.ToArray();
        }
    }
}
