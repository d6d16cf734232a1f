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

        private byte[] Convert(byte[] pcm)
        {
            if (input.SampleRate == output.SampleRate)
                return pcm;
            pending.AddSamples(pcm, 0, pcm.Length);
            var result = new System.IO.MemoryStream();
            byte[] buffer = new byte[4096];
            int read;
            while ((read = resampled.Read(buffer, 0, buffer.Length)) > 0)
                result.Write(buffer, 0, read);
            return result.ToArray();
        }
    }
}
