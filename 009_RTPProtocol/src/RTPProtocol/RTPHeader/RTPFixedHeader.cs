namespace RTPProtocol.RTPHeader
{
    /// <summary>
    /// The 12-byte RFC 3550 header (version 2) and its contributing sources.
    /// </summary>
    public class RTPFixedHeader
    {
        public const byte Version = 2;

        public bool Padding { get; set; }
        public bool Extension { get; set; }
        public bool Marker { get; set; }
        public byte PayloadType { get; set; }
        public ushort SequenceNumber { get; set; }
        public uint Timestamp { get; set; }
        public uint SSRC { get; set; }
        public uint[] CSRC { get; set; } = new uint[0];
    }
}
