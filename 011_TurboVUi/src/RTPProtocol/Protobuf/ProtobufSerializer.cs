using System;
using System.Collections.Generic;

using System.IO;
using MiscUtil.IO;
using MiscUtil.Conversion;

using ProtoBuf;
using System.Reflection;

namespace RTPProtocol.Protobuf
{
    /// <summary>
    /// Each record is framed as a big-endian 16-bit type id from the TypeMap, a big-endian 16-bit
    /// body length, then the protobuf body, so one stream can carry several records back to back.
    /// </summary>
    public class ProtobufSerializer
    {
        private readonly TypeMap typemap;

        public ProtobufSerializer(TypeMap typemap)
        {
            this.typemap = typemap;
        }

        public void Serialize(Stream stream, object data)
        {
            // write the type id
            ushort type = typemap.GetIDFor(data.GetType());

            // write type id followed by 16-bit record length in big endian 
            EndianBinaryWriter bwriter = new EndianBinaryWriter(new BigEndianBitConverter(), stream);
            bwriter.Write(type);

            // record the position in the stream where we need to write the object record length
            long recordlenpos = stream.Position;
            // The body length is only known after serializing, so two zero bytes reserve its slot
            // and are overwritten once the body is written. The stream must support seeking and
            // reading Position.
            bwriter.Write((ushort)0);    // placeholder for object record length

            // write the object
            ushort length = SerializeObject(stream, data);

            // write the object length
            stream.Position = recordlenpos;
            // Rewinding and writing here replaces the placeholder. The writer must not buffer, or
            // this value would land at the wrong position.
            bwriter.Write(length);

            // prepare the stream for additional records
            stream.Position = recordlenpos + 2 /* recordlen */ + length;
        }

        /// <summary>
        /// Returns the .proto schema text protobuf-net derives for T.
        /// </summary>
        public static string GetProto<T>()
        {
            return ProtoBuf.Serializer.GetProto<T>();
        }

        public IEnumerable<object> Deserialize(Stream stream)
        {
            List<object> records = new List<object>();

            EndianBinaryReader breader = new EndianBinaryReader(new BigEndianBitConverter(), stream);
            // The loop runs only while more than the 4 header bytes remain, so a record whose body
            // is empty and which ends the stream is not returned. A header with a body still
            // pending is read.
            while (stream.Length - stream.Position > 4)
            {
                /* read type */
                ushort type = breader.ReadUInt16();
                /* read record length */
                ushort reclen = breader.ReadUInt16();

                /* create memory stream */
                Type objtype = typemap.GetTypeFor(type);
                // The body is copied into its own buffer so protobuf-net reads exactly reclen
                // bytes. Otherwise it would consume the following records as part of this one.
                byte[] recbuf = new byte[reclen];
                stream.Read(recbuf, 0, reclen);
                MemoryStream objstream = new MemoryStream(recbuf);

                /* call Deserialize<T> and add to records */
                object obj = invokeDeserialize(objtype, objstream);

                records.Add(obj);
            }

            return records;
        }

        /// <summary>
        /// Serializer.Deserialize&lt;T&gt; needs a compile-time type, and here the type is known
        /// only at run time from the TypeMap. So the private generic method is closed over it by
        /// reflection.
        /// </summary>
        private object invokeDeserialize(Type type, Stream stream)
        {
            MethodInfo method = this.GetType().GetMethod("deserialize", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo generic = method.MakeGenericMethod(new Type[] { type });

            return generic.Invoke(this, new object[] { stream });
        }

        private T deserialize<T>(Stream stream)
        {
            return Serializer.Deserialize<T>(stream);
        }

        private ushort SerializeObject(Stream stream, object data)
        {
            long origpos = stream.Position;

            Serializer.Serialize(stream, data);

            long serializelen = stream.Position - origpos;
            // The length prefix is 16 bits, so a body over 65535 bytes cannot be framed. The bytes
            // already written stay in the stream when this throws.
            if (serializelen > (int)UInt16.MaxValue) throw new ArgumentException("serialized object too large!");

            return (ushort)serializelen;
        }
    }
}
