namespace RTPProtocol.RTPHeader
{
    /// <summary>
    /// The RFC 3550 header extension: a 16-bit profile-defined value, the length in 32-bit words,
    /// then that many words of data.
    /// </summary>
    public class RTPExtensionHeader
    {
        public RTPExtensionHeader(uint profileDefined, uint lengthIn32BitWords, byte[] data)
        {
            ProfileDefined = (ushort)profileDefined;
            LengthIn32BitWords = (ushort)lengthIn32BitWords;
            Data = data;
        }

        public ushort ProfileDefined { get; private set; }
        public ushort LengthIn32BitWords { get; private set; }
        public byte[] Data { get; private set; }
    }
}
