namespace AsyncSocket
{
    /// <summary>
    /// Determines how packet data was placed, or exists on the byte stream.
    /// </summary>
    public enum PACKET_DATA_FORMAT : byte
    {
        /// <summary>
        /// Serialized with .NET's built-in formatter
        /// </summary>
        NET_SERIALIZED = 0x1,
        /// <summary>
        /// Serialized with my own compact, beta serializer
        /// </summary>
        COMPACT_SERIALIZED = 0x2,
        /// <summary>
        /// Compressed data
        /// </summary>
        COMPRESSED = 0x4,
        /// <summary>
        /// Encrypted data
        /// </summary>
        ENCRYPTED = 0x8,
        /// <summary>
        /// The packet is a reply to another packet, and the reverse channel should be used
        /// </summary>
        REPLY = 0x10,
        /// <summary>
        /// The packet is simply a ping
        /// </summary>
        PING = 0x20,

        /// <summary>
        /// Each value is a separate bit of the byte, so values combine; COMPACT_SERIALIZED with
        /// COMPRESSED gives 0x6. 0x80 is the highest bit a byte holds.
        /// </summary>
        PROTOBUF_SERIALIZED = 0x80,

        /// <summary>
        /// The names TurboVUiProtocol uses for REPLY and NET_SERIALIZED.
        /// </summary>
        ISREPLY = REPLY,
        SERIALIZED = NET_SERIALIZED,
    }
}
