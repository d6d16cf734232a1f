namespace RTPProtocol
{
    /// <summary>
    /// One codec output: the payload bytes and how many samples they stand for, the step of the
    /// packet timestamp.
    /// </summary>
    public class RTPCodecResult
    {
        public RTPCodecResult(byte[] encoded, uint samples)
        {
            Encoded = encoded;
            Samples = samples;
        }

        public byte[] Encoded { get; private set; }
        public uint Samples { get; private set; }
    }
}
