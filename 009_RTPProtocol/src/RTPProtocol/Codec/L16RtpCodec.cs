using System;

namespace RTPProtocol.Codec
{
    /// <summary>
    /// The 16-bit feed (the recorder settings' CT_16HI): the PCM as it is, 16-bit mono samples in
    /// network byte order (RTP's L16, payload type 11), at the input's own rate.
    /// </summary>
    public class L16RtpCodec : IRTPCodec
    {
        private const byte L16_PAYLOAD_TYPE = 11;
        private readonly PCMFormat inputFormat;

        public L16RtpCodec(PCMFormat inputFormat)
        {
            if (inputFormat == null) throw new ArgumentNullException("inputFormat");
            this.inputFormat = inputFormat;
        }

        public byte PayloadType { get { return L16_PAYLOAD_TYPE; } }

        public RTPCodecResult Encode(byte[] bytes)
        {
            byte[] encoded = new byte[bytes.Length & ~1];
            for (int i = 0; i < encoded.Length; i += 2)
            {
                encoded[i] = bytes[i + 1];
                encoded[i + 1] = bytes[i];
            }
            return new RTPCodecResult(encoded, (uint)(encoded.Length / 2));
        }

        public uint CalculateSamplesFrom(TimeSpan span)
        {
            return (uint)(inputFormat.SampleRate * span.TotalSeconds);
        }

        public void Reset()
        {
        }
    }
}
