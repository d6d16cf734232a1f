using System.IO;

namespace Calviria.Services
{
    /// <summary>
    /// Serializer that can serialize and unserialize payloads associated with
    /// HRNP packets for Calviria services.
    /// </summary>
    public interface IServiceSerializer
    {
        /// <summary>
        /// Untyped counterpart of ICalviriaPayloadSerializer; it also supplies MessageEnd for
        /// framing.
        /// </summary>
        byte MsgHeader { get; }
        ushort OpCode { get; }
        byte MessageEnd { get; }
        void SerializeObject(object obj, Stream stream);
        object UnserializeObject(Stream stream);
    }
}
