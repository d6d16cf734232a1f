using System.IO;

namespace Calviria.Services
{
    /// <summary>
    /// Payload serializer, this is for serializing payloads that will be serialized
    /// and sent as part of a HRNP packet.
    /// other payloads. For example to be serialized into a TMST v2 packet.
    /// </summary>
    /// <typeparam name="T">type of the payload</typeparam>
    public interface ICalviriaPayloadSerializer<T> 
    {
        /// <summary>
        /// For framing, what is the first byte of the payload header?
        /// </summary>
        byte MsgHeader { get; }

        /// <summary>
        /// What is the ushort opcode associated with this payload type?
        /// </summary>
        ushort OpCode { get; }

        /// <summary>
        /// MsgHeader and OpCode tell the framing which serializer owns a payload. Serialize and
        /// Unserialize then handle only the payload body.
        /// </summary>
        void Serialize(T obj, Stream stream);
        T Unserialize(Stream stream);
    }
}
