// Stand-in for Windows ACM (msacm32) as the audio code uses it: GSM 6.10 in the Microsoft
// (WAV49) layout, 320 samples of 16-bit mono PCM to a 65-byte block and back, at one rate. The
// coding itself is done by libgsm (LibGsm.cs).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace AudioCodecManager
{
    public static class ACM_Native
    {
        public const short WAVE_FORMAT_PCM = 1;
        public const short WAVE_FORMAT_GSM610 = 49;

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public unsafe struct WaveFormatEx
        {
            public short wFormatTag;
            public short nChannels;
            public int nSamplesPerSec;
            public int nAvgBytesPerSec;
            public short nBlockAlign;
            public short wBitsPerSample;
            public short cbSize;
            public fixed byte xData[32];
        }
    }

    public static class ACM
    {
        public const int SamplesPerBlock = 320;
        public const int BlockBytes = 65;

        /// <summary>
        /// The GSM 6.10 format for a 16-bit mono PCM format, at the same rate.
        /// </summary>
        public static unsafe ACM_Native.WaveFormatEx FormatSuggest(ACM_Native.WaveFormatEx source, ushort formatTag)
        {
            if (formatTag != ACM_Native.WAVE_FORMAT_GSM610 || !IsPcm16Mono(source))
                throw new ArgumentException("No conversion from format " + source.wFormatTag + " to " + formatTag);
            var gsm = new ACM_Native.WaveFormatEx
            {
                wFormatTag = ACM_Native.WAVE_FORMAT_GSM610,
                nChannels = 1,
                nSamplesPerSec = source.nSamplesPerSec,
                nAvgBytesPerSec = source.nSamplesPerSec * BlockBytes / SamplesPerBlock,
                nBlockAlign = BlockBytes,
                cbSize = 2,
            };
            gsm.xData[0] = SamplesPerBlock & 0xFF;
            gsm.xData[1] = SamplesPerBlock >> 8;
            return gsm;
        }

        internal static bool IsPcm16Mono(ACM_Native.WaveFormatEx format)
        {
            return format.wFormatTag == ACM_Native.WAVE_FORMAT_PCM && format.wBitsPerSample == 16 && format.nChannels == 1;
        }
    }

    /// <summary>
    /// Converts PCM to GSM or GSM to PCM (same rate), keeping a partial block until more data comes.
    /// </summary>
    public class ACMConvertStream : IDisposable
    {
        readonly bool encode;
        readonly LibGsm gsm = new LibGsm(true);
        readonly MemoryStream pending = new MemoryStream();

        public ACMConvertStream(ACM_Native.WaveFormatEx source, ACM_Native.WaveFormatEx destination)
        {
            if (source.nSamplesPerSec != destination.nSamplesPerSec)
                throw new ArgumentException("ACM: no conversion between rates " + source.nSamplesPerSec + " and " + destination.nSamplesPerSec);
            if (ACM.IsPcm16Mono(source) && destination.wFormatTag == ACM_Native.WAVE_FORMAT_GSM610)
                encode = true;
            else if (source.wFormatTag == ACM_Native.WAVE_FORMAT_GSM610 && ACM.IsPcm16Mono(destination))
                encode = false;
            else
                throw new ArgumentException("ACM: no conversion from format " + source.wFormatTag + " to " + destination.wFormatTag);
        }

        public byte[] ConvertData(byte[] data)
        {
            pending.Write(data, 0, data.Length);
            byte[] input = pending.ToArray();
            int inBlock = encode ? ACM.SamplesPerBlock * 2 : ACM.BlockBytes;
            int outBlock = encode ? ACM.BlockBytes : ACM.SamplesPerBlock * 2;
            int blocks = input.Length / inBlock;
            var output = new byte[blocks * outBlock];
            var samples = new short[ACM.SamplesPerBlock];
            for (int b = 0; b < blocks; b++)
            {
                if (encode)
                {
                    Buffer.BlockCopy(input, b * inBlock, samples, 0, inBlock);
                    // The second frame of a block starts at byte 32 of it.
                    gsm.Encode(samples, 0, output, b * outBlock);
                    gsm.Encode(samples, LibGsm.FrameSamples, output, b * outBlock + 32);
                }
                else
                {
                    // Read back, the first frame takes 33 bytes.
                    gsm.Decode(input, b * inBlock, samples, 0);
                    gsm.Decode(input, b * inBlock + 33, samples, LibGsm.FrameSamples);
                    Buffer.BlockCopy(samples, 0, output, b * outBlock, outBlock);
                }
            }
            pending.SetLength(0);
            pending.Write(input, blocks * inBlock, input.Length - blocks * inBlock);
            return output;
        }

        public void Dispose()
        {
            gsm.Dispose();
        }
    }
}
