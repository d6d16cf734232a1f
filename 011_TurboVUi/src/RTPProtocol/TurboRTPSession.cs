/*
 * Builds RTP packets whose header extension holds a protobuf-encoded TrboRTPHeaderExtension. The
 * extension is serialized into a shared buffer and zero-padded to a whole number of 32-bit words.
 * It is then wrapped with a fixed profile ID and handed, with the audio, to an inner RTPSession
 * that writes the packet to the caller's stream.
 */
using System;
using System.IO;

namespace RTPProtocol
{
    public class TurboRTPSession
    {
        private const uint ProtobufRTPProfileID = 1;

        private readonly RTPSession rtpSession;
        private readonly RTPProtocol.Protobuf.ProtobufSerializer protoSerializer;
        private readonly Stream protoStream;

        public TurboRTPSession(IRTPCodec codec)
        {
            if (codec == null) throw new ArgumentNullException("codec");
            rtpSession = new RTPSession(new RTPSerializer(), codec);
            // A MemoryStream over a fixed array cannot grow, so a serialized extension must fit in
            // 10000 bytes or the write fails.
            protoStream = new MemoryStream(new byte[10000]);
            var typeMap = new RTPProtocol.Protobuf.TypeMap();
            // The message type is registered under key 1 in the serializer's type map.
            typeMap.AddType(typeof(RTPProtocol.Protobuf.TrboRTPHeaderExtension), 1);
            protoSerializer = new RTPProtocol.Protobuf.ProtobufSerializer(typeMap);
            
        }

        private byte[] SerializeCustomHeader(RTPProtocol.Protobuf.TrboRTPHeaderExtension extHeaderPayload)
        {
            byte[] serializedHeader;
            // The stream is shared by every call, so the lock keeps concurrent serializations from
            // overwriting each other's bytes.
            lock (protoStream)
            {
                protoStream.Position = 0;
                protoSerializer.Serialize(protoStream, extHeaderPayload);
                // The serializer starts writing at position 0, so the position it ends at equals
                // the number of bytes written.
                serializedHeader = new byte[protoStream.Position];
                protoStream.Position = 0;
                protoStream.Read(serializedHeader, 0, serializedHeader.Length);
            }
            return serializedHeader;
        }

        public void Serialize(RTPProtocol.Protobuf.TrboRTPHeaderExtension extHeaderPayload, byte[] audioData, uint sourceID, Stream stream)
        {
            byte[] serializedHeader = SerializeCustomHeader(extHeaderPayload);
            // RTP gives the extension length in 32-bit words, so the byte count is rounded up. For
            // example, 10 bytes gives ceil(2.5) = 3 words.
            uint serializedDataLength = (uint)Math.Ceiling((double)serializedHeader.Length / 4); /// must round up as padding is not accounted for in assignment, see RTP specifications
            if (serializedDataLength * 4 != serializedHeader.Length)
            {
                // Continuing the example, a 12-byte array is made and the 10 serialized bytes are
                // copied in; the last two stay zero as padding.
                byte[] paddedPayload = new byte[serializedDataLength * 4];
                Array.Copy(serializedHeader, 0, paddedPayload, 0, serializedHeader.Length);
                serializedHeader = paddedPayload;
            }
            RTPHeader.RTPExtensionHeader extHeader = new RTPHeader.RTPExtensionHeader(ProtobufRTPProfileID, serializedDataLength, serializedHeader);
            rtpSession.Serialize(extHeader, audioData, sourceID, false, stream);
        }
    }
}
