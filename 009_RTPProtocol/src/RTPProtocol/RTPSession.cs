using System;
using System.IO;
using RTPProtocol.RTPHeader;

namespace RTPProtocol
{
    /// <summary>
    /// One outgoing RTP stream: encodes each chunk with the codec and writes it as the next packet.
    /// The sequence number steps by one and the timestamp by the chunk's samples, both from random
    /// starts (RFC 3550 section 5.1).
    /// </summary>
    public class RTPSession
    {
        private readonly RTPSerializer serializer;
        private readonly IRTPCodec codec;
        private ushort sequenceNumber;
        private uint timestamp;

        public RTPSession(RTPSerializer serializer, IRTPCodec codec)
        {
            this.serializer = serializer;
            this.codec = codec;
            var random = new Random();
            sequenceNumber = (ushort)random.Next(ushort.MaxValue + 1);
            timestamp = (uint)random.Next();
        }

        /// <summary>
        /// Writes one packet for the audio; extension may be null.
        /// </summary>
        public void Serialize(RTPExtensionHeader extension, byte[] audio, uint sourceId, bool marker, Stream stream)
        {
            RTPCodecResult result = codec.Encode(audio);
            var header = new RTPFixedHeader
            {
                Marker = marker,
                PayloadType = codec.PayloadType,
                SequenceNumber = sequenceNumber,
                Timestamp = timestamp,
                SSRC = sourceId,
            };
            serializer.Serialize(new RTPPacket(header, extension, result.Encoded), stream);
            sequenceNumber++;
            timestamp += result.Samples;
        }
    }
}
