using RTPProtocol.RTPHeader;

namespace RTPProtocol
{
    /// <summary>
    /// One RTP packet: header, optional extension (null when absent) and payload.
    /// </summary>
    public class RTPPacket
    {
        public RTPPacket(RTPFixedHeader header, RTPExtensionHeader extension, byte[] audio)
        {
            Header = header;
            Extension = extension;
            Audio = audio;
        }

        public RTPFixedHeader Header { get; private set; }
        public RTPExtensionHeader Extension { get; private set; }
        public byte[] Audio { get; private set; }
    }
}
