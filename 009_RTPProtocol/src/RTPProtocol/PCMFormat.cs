namespace RTPProtocol
{
    /// <summary>
    /// Interleaved linear PCM: rate, sample size and channel count.
    /// </summary>
    public class PCMFormat
    {
        public PCMFormat(int sampleRate, int bitsPerSample, int channels)
        {
            SampleRate = sampleRate;
            BitsPerSample = bitsPerSample;
            Channels = channels;
        }

        public int SampleRate { get; private set; }
        public int BitsPerSample { get; private set; }
        public int Channels { get; private set; }

        /// <summary>
        /// Bytes in one frame, one sample of every channel.
        /// </summary>
        public int BlockAlign { get { return Channels * BitsPerSample / 8; } }
        public int BytesPerSecond { get { return SampleRate * BlockAlign; } }
    }
}
