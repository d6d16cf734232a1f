using System;

namespace g711audio
{
    /// <summary>
    /// G.711 mu-law bytes to 16-bit little-endian PCM, one sample per byte.
    /// </summary>
    public static class MuLawDecoder
    {
        public static void MuLawDecode(byte[] encoded, out byte[] pcm)
        {
            pcm = G711.Expand(encoded, NAudio.Codecs.MuLawDecoder.MuLawToLinearSample);
        }
    }

    /// <summary>
    /// G.711 A-law bytes to 16-bit little-endian PCM, one sample per byte.
    /// </summary>
    public static class ALawDecoder
    {
        public static void ALawDecode(byte[] encoded, out byte[] pcm)
        {
            pcm = G711.Expand(encoded, NAudio.Codecs.ALawDecoder.ALawToLinearSample);
        }
    }

    internal static class G711
    {
        public static byte[] Expand(byte[] encoded, Func<byte, short> decode)
        {
            byte[] pcm = new byte[encoded.Length * 2];
            for (int i = 0; i < encoded.Length; i++)
            {
                short sample = decode(encoded[i]);
                pcm[2 * i] = (byte)sample;
                pcm[2 * i + 1] = (byte)(sample >> 8);
            }
            return pcm;
        }
    }
}
