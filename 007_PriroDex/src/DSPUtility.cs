/*
 * Measures and cleans 16-bit PCM. GetDecibels turns interleaved samples into one RMS level per
 * channel. AudioFilterCollection decodes each sample to float and passes it through its
 * IAudioFilter chain, such as DCOffsetRemoveFilter, before it rounds, clamps and writes the sample
 * back. Filters keep their state between calls, so consecutive buffers of one stream join up, and
 * ResetFilters is needed before an unrelated stream.
 */
using System;
using System.Collections.Generic;

namespace DSPUtility
{
    public static class AudioUtil
    {
        /// <summary>
        /// The level of each channel of interleaved 16-bit PCM, in dB below full scale (RMS). Silence
        /// gives about -90 dB.
        /// </summary>
        public static double[] GetDecibels(byte[] data, int bits, int channels)
        {
            var sums = new double[channels];
            // Only whole frames are counted: 10 bytes of stereo give 2 frames, and the last 2
            // bytes are skipped.
            int frames = data.Length / (2 * channels);
            for (int i = 0; i < frames * channels; i++)
            {
                double s = BitConverter.ToInt16(data, i * 2);
                sums[i % channels] += s * s;
            }
            var db = new double[channels];
            for (int c = 0; c < channels; c++)
            {
                double rms = frames > 0 ? Math.Sqrt(sums[c] / frames) : 0;
                // An RMS below 1 is raised to 1 so the log never sees zero; a steady 16384 gives
                // 20·log10(0.5), about -6 dB.
                db[c] = 20 * Math.Log10(Math.Max(rms, 1) / 32768.0);
            }
            return db;
        }
    }
}

namespace DSPUtility.Filters
{
    public interface IAudioFilter
    {
        float Process(float sample);
        void Reset();
    }

    /// <summary>
    /// Removes a constant offset: a one-pole high-pass filter at about 10 Hz.
    /// </summary>
    public class DCOffsetRemoveFilter : IAudioFilter
    {
        readonly float pole;
        float lastIn, lastOut;

        public DCOffsetRemoveFilter(int sampleRate)
        {
            // At 48000 Hz the pole is 1 - 2π·10/48000, about 0.99869; a constant input then decays
            // by that factor each sample.
            pole = (float)(1 - 2 * Math.PI * 10 / sampleRate);
        }

        public float Process(float sample)
        {
            lastOut = sample - lastIn + pole * lastOut;
            lastIn = sample;
            return lastOut;
        }

        public void Reset()
        {
            lastIn = lastOut = 0;
        }
    }

    /// <summary>
    /// Runs 16-bit PCM through each filter in the order added; other sample sizes pass unchanged.
    /// </summary>
    public class AudioFilterCollection
    {
        readonly List<IAudioFilter> filters = new List<IAudioFilter>();

        public void Add(IAudioFilter filter)
        {
            filters.Add(filter);
        }

        public void ResetFilters()
        {
            foreach (var f in filters)
                f.Reset();
        }

        public byte[] ApplyFilters(byte[] data, int bits)
        {
            if (bits != 16)
                return data;
            // An odd trailing byte is dropped, so 5 input bytes give a 4-byte result.
            var result = new byte[data.Length - data.Length % 2];
            for (int i = 0; i < result.Length; i += 2)
            {
                float s = BitConverter.ToInt16(data, i);
                foreach (var f in filters)
                    s = f.Process(s);
                // Math.Round rounds halves to even, and out-of-range values clamp, so a filtered
                // 40000.0 becomes 32767; the bytes go back low byte first.
                short v = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(s)));
                result[i] = (byte)v;
                result[i + 1] = (byte)(v >> 8);
            }
            return result;
        }
    }
}
