using System;

namespace ValneTia.Audio
{
    /// <summary>
    /// Securely stores the audios format of the media
    /// </summary>
    public class PCMFormat
    {
        /// <summary>
        /// Gets the total Sample Rate of the audio.
        /// </summary>
        public int SampleRateInHz { get; private set; }

        /// <summary>
        /// Gets the bitsize of the audio.  Normal values are 8 or 16
        /// </summary>
        public int BitSize { get; private set; }

        /// <summary>
        /// Gets the number of channels.  Normal values are 1 or 2.
        /// </summary>
        public int NumberChannels { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PCMFormat"/> class.
        /// </summary>
        /// <param name="sampleRateInHz">The total sample rate in Hertz.</param>
        /// <param name="bitsize">The bitsize.</param>
        /// <param name="numberChannels">The number channels.</param>
        /// <exception cref="System.ArgumentException">illegal number of bits</exception>
        /// <exception cref="System.ArgumentException">sample rate must be greater than 0</exception>
        /// <exception cref="System.ArgumentException">number channels must be greater than 0</exception>
        public PCMFormat(int sampleRateInHz, int bitsize, int numberChannels)
        {
            if (bitsize < 8)
                throw new ArgumentException("illegal number of bits");
            if (sampleRateInHz < 1)
                throw new ArgumentException("sample rate must be greater than 0");
            if (numberChannels < 1)
                throw new ArgumentException("number channels must be greater than 0");
            // Only whole-byte sample sizes are accepted, so BytesPerSample never truncates; 12
            // bits is rejected, 24 bits gives 3 bytes.
            if (bitsize % 8 != 0)
                throw new ArgumentException("bitsize must be a factor of 8");

            SampleRateInHz = sampleRateInHz;
            BitSize = bitsize;
            NumberChannels = numberChannels;
        }

        /// <summary>
        /// Gets the bytes per second.  Same as a bitrate.
        /// </summary>
        /// <value>
        /// The bytes per second.
        /// </value>
        public int BytesPerSecond
        {
            // Example: 16-bit stereo at 44100 Hz gives a frame of 2 * 2 = 4 bytes and 176400 bytes
            // per second.
            get { return FrameSize * SampleRateInHz; }
        }

        /// <summary>
        /// Gets the number of bytes per sample.
        /// </summary>
        /// <value>
        /// The bytes per sample.
        /// </value>
        public int BytesPerSample
        {
            get { return BitSize / 8; }
        }

        /// <summary>
        /// Gets the size of the frame; the number of bytes for one sample across all channels
        /// </summary>
        /// <value>
        /// The size of the frame.
        /// </value>
        public int FrameSize
        {
            get { return BytesPerSample * NumberChannels; }
        }

        /// <summary>
        /// Ensures that the number of bytes given is integral.
        /// </summary>
        /// <param name="numberBytes">The number of bytes.</param>
        /// <returns></returns>
        public int EnsureIntegralNumberBytes(int numberBytes)
        {
            // The count is rounded down to whole frames; with a 4-byte frame, 10 bytes becomes 8.
            var off = numberBytes % FrameSize;

            return numberBytes - off;
        }
    }
}
