/*
 * Encodes PCM chunks as G.711 mu-law for RTP. Each chunk is first resampled to 8 kHz by a
 * PCMConverter that keeps its filter state across calls. Then every 16-bit little-endian sample is
 * compressed to one byte. Reset swaps in a fresh converter, so a new stream starts without the old
 * history.
 */
using System;
using NAudio.Codecs;

namespace RTPProtocol.Codec
{
    /// <summary>
    /// G.711 mu-law (RTP payload type 0): the input is brought to 8 kHz, 16-bit mono, then each
    /// sample becomes one byte.
    /// </summary>
    public class PcmuRtpCodec : IRTPCodec
    {
        private const byte PCMU_PAYLOAD_TYPE = 0;
        private readonly PCMFormat inputFormat;
        private readonly PCMFormat outputFormat = new PCMFormat(8000, 16, 1);
        private PCMConverter pcmConverter;

        public PcmuRtpCodec(PCMFormat inputFormat)
        {
            if (inputFormat == null) throw new ArgumentNullException("inputFormat");
            this.inputFormat = inputFormat;
            pcmConverter = new PCMConverter(inputFormat, outputFormat);
        }

        public byte PayloadType { get { return PCMU_PAYLOAD_TYPE; } }

        public RTPCodecResult Encode(byte[] bytes)
        {
            byte[] pcm8000 = pcmConverter.Downsample(bytes);
            // Two PCM bytes make one mu-law byte; an odd trailing byte is dropped, e.g. 321 bytes
            // give 160.
            byte[] encoded = new byte[pcm8000.Length / 2];
            for (int i = 0; i < encoded.Length; i++)
                encoded[i] = MuLawEncoder.LinearToMuLawSample(BitConverter.ToInt16(pcm8000, 2 * i));
            // Each output byte is one 8 kHz sample, so the timestamp step equals the byte count:
            // 20 ms gives 160.
            return new RTPCodecResult(encoded, (uint)encoded.Length);
        }

        public uint CalculateSamplesFrom(TimeSpan span)
        {
            return (uint)(outputFormat.SampleRate * span.TotalSeconds);
        }

        public void Reset()
        {
            pcmConverter = new PCMConverter(inputFormat, outputFormat);
        }
    }
}
