/*
 * Common contract for RTP payload codecs: payload type, encoding, samples per time span, and
 * reset.
 */
using System;
namespace RTPProtocol
{
    public interface IRTPCodec
    {
        byte PayloadType { get; }
        RTPCodecResult Encode(byte[] bytes);
        uint CalculateSamplesFrom(TimeSpan span);
        void Reset();
    }
}
