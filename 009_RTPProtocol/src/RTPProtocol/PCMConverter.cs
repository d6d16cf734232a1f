using System;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace RTPProtocol
{
    /// <summary>
    /// Converts 16-bit PCM from the input rate to the output rate, chunk by chunk, through NAudio's
    /// resampler. The resampler keeps its filter state between calls, so consecutive chunks join
    /// without clicks; a new converter starts a new stream.
    /// </summary>
    public class PCMConverter
    {
        private readonly PCMFormat input;
        private readonly PCMFormat output;
        private readonly BufferedWaveProvider pending;
        private readonly IWaveProvider resampled;
        private long samplesIn, samplesOut;

        public PCMConverter(PCMFormat input, PCMFormat output)
        {
            this.input = input;
            this.output = output;
            pending = new BufferedWaveProvider(new WaveFormat(input.SampleRate, 16, input.Channels)) { ReadFully = false };
            resampled = new SampleToWaveProvider16(new WdlResamplingSampleProvider(pending.ToSampleProvider(), output.SampleRate));
        }

        public byte[] Downsample(byte[] pcm)
        {
            return Convert(pcm);
        }

        public byte[] Upsample(byte[] pcm)
        {
            return Convert(pcm);
        }

        /// <summary>
        /// Asks the resampler for just the output that all input so far is due (the resampler
        /// drops the fraction of a sample when it reads its input dry), so no sample is lost
        /// between chunks and the pitch stays.
        /// </summary>
        private byte[] Convert(byte[] pcm)
        {
            if (input.SampleRate == output.SampleRate)
                return pcm;
            pending.AddSamples(pcm, 0, pcm.Length);
            samplesIn += pcm.Length / 2 / input.Channels;
            var result = new byte[(samplesIn * output.SampleRate / input.SampleRate - samplesOut) * 2 * output.Channels];
            int got = 0, read;
            while (got < result.Length && (read = resampled.Read(result, got, result.Length - got)) > 0)
                got += read;
            samplesOut += got / 2 / output.Channels;
            Array.Resize(ref result, got);
            return result;
        }
    }
}
