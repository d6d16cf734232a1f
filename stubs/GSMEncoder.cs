// Stand-in for the GSM codec library (namespace GSMCodec) that is not served: hands GSM 06.10
// to Debian's libgsm1 through LibGsm.
using System;

namespace GSMCodec
{
    /// <summary>
    /// 8 kHz 16-bit samples in, plain 33-byte GSM frames out, one per 160 samples. Samples short of
    /// a whole frame wait for the next call.
    /// </summary>
    public class GSMEncoder
    {
        private readonly LibGsm gsm = new LibGsm(false);
        private short[] pending = new short[0];

        ~GSMEncoder()
        {
            gsm.Dispose();
        }

        public byte[] encode(short[] samples)
        {
            short[] all = new short[pending.Length + samples.Length];
            pending.CopyTo(all, 0);
            samples.CopyTo(all, pending.Length);
            int frames = all.Length / LibGsm.FrameSamples;
            byte[] encoded = new byte[frames * LibGsm.FrameBytes];
            for (int i = 0; i < frames; i++)
                gsm.Encode(all, i * LibGsm.FrameSamples, encoded, i * LibGsm.FrameBytes);
            pending = new short[all.Length - frames * LibGsm.FrameSamples];
            Array.Copy(all, frames * LibGsm.FrameSamples, pending, 0, pending.Length);
            return encoded;
        }
    }
}
