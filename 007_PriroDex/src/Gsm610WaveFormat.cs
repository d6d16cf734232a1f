using System.IO;
using NAudio.Wave;

namespace PriroDex
{
    /// <summary>
    /// A GSM 6.10 wave format at any rate and block size; the two extra bytes of the format
    /// chunk hold the samples per block.
    /// </summary>
    public class Gsm610WaveFormat : WaveFormat
    {
        readonly short samplesPerBlock;

        public Gsm610WaveFormat(int averageBytesPerSecond, short blockAlign, int sampleRate, int samplesPerBlock)
        {
            waveFormatTag = WaveFormatEncoding.Gsm610;
            channels = 1;
            this.averageBytesPerSecond = averageBytesPerSecond;
            this.blockAlign = blockAlign;
            this.sampleRate = sampleRate;
            bitsPerSample = 0;
            extraSize = 2;
            this.samplesPerBlock = (short)samplesPerBlock;
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(samplesPerBlock);
        }
    }
}

// Named by using lines of the playback classes; they hold no types.
namespace core.audio { }
namespace HILO_HIHIVoice { }
