/*
 * Turns outgoing voice packets into RTP datagrams and incoming RTP datagrams back into 16-bit
 * audio. Serialize cuts a VoicePacket's audio into 20 ms chunks. Under a lock, it hands each chunk
 * and a 12-byte Calviria header extension to the shared RTPSession, which writes into one reused
 * MemoryStream. Unserialize parses a datagram with the RTPSerializer, expands a G.711 μ-law or
 * A-law payload to twice as many bytes and raises AudioReceived with the sender's endpoint.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using MiscUtil.Conversion;

using RTPProtocol;
using RTPProtocol.RTPHeader;
using RTPProtocol.Codec;
using g711audio;

using Calviria.Services.RadioControl;

namespace Calviria.Repeater
{
    public class CalviriaRTPSession
    {
		/// <summary>
		/// RTP static payload-type numbers for G.711 μ-law and A-law, compared against the header
		/// of each received packet.
		/// </summary>
		private const byte ULaw = 0;
		private const byte ALaw = 8;

        public event Action<byte[], IPEndPoint> AudioReceived;

		RTPSession session;
        readonly RTPSerializer serializer;

		readonly TimeSpan transmissionLength = TimeSpan.FromMilliseconds (20);
		readonly PCMFormat inputFormat = new PCMFormat (8000, 16, 1);

		uint sourceId;

        readonly CalviriaRTPHeaderExtensionSeralizer extHeaderSerializer = new CalviriaRTPHeaderExtensionSeralizer ();

        public CalviriaRTPSession()
        {
            sourceId = 0;

            serializer = new RTPSerializer ();
            session = new RTPSession (serializer, new PcmuRtpCodec (inputFormat));
        }

		int getChunkSizeInBytes ()
		{
			// Bytes of input audio in one 20 ms chunk. For example, at 16000 bytes per second this
			// is 0.02 × 16000 = 320.
			var bytesInChunk = (int)(transmissionLength.TotalSeconds * inputFormat.BytesPerSecond);
			//until we fully support PCM we need to make sure the chunks are exactly sample-aligned
			//e.g. an even number of bytes
			bytesInChunk &= ~1;

			return bytesInChunk;
		}

		public List<SerializedAudioPacket> Serialize (VoicePacket packet)
		{
			var packets = new List<SerializedAudioPacket> ();

			var samples = packet.Audio;

			var chunkSizeInBytes = getChunkSizeInBytes();

			using (var stream = new MemoryStream())
			{
				// Each pass copies at most one chunk, so the final chunk may be shorter: 700 bytes
				// with 320-byte chunks give 320, 320 and 60. Empty audio yields an empty list,
				// even when IsLastPacket is set.
				for (int currentIndex = 0; currentIndex < samples.Length; currentIndex += chunkSizeInBytes)
				{

                    var lastPacket = false;
                    // Only the chunk that reaches the end of the audio inherits IsLastPacket. With
                    // 700 bytes, index 640 is marked because 640 + 320 is not below 700, but index
                    // 320 is not.
                    if (packet.IsLastPacket)
                    {
                        if (!(currentIndex + chunkSizeInBytes < samples.Length))
                            lastPacket = true;
                    }

					var bytesRemaining = samples.Length - currentIndex;
					var sampleBufferSizeThisPacket = Math.Min(chunkSizeInBytes, bytesRemaining);

					var packetAudio = new byte[sampleBufferSizeThisPacket];
					Array.Copy(samples, currentIndex, packetAudio, 0, sampleBufferSizeThisPacket);

					var chunkVoicePacket = new VoicePacket(packetAudio, lastPacket,packet.Slot, packet.DestinationRadioId, packet.CallType);

					// Keeps concurrent callers from interleaving their calls into the shared
					// session and extension serializer.
					lock(this)
					{
						var serializedData = SerializeAudioChunk(chunkVoicePacket, stream);
						packets.Add(new SerializedAudioPacket(serializedData));
					}
				}
			}

			return packets;
		}

		private byte[] SerializeAudioChunk (VoicePacket packet, Stream stream)
		{
			stream.Position = 0;
			var samples = packet.Audio;

            var ext = new CalviriaRTPHeaderExtension(
                slot: packet.Slot,
                callEnded: packet.IsLastPacket,
                sourceId: 0, 
                destId: packet.DestinationRadioId, 
                callType: packet.CallType);
            
			byte[] extensionHeaderData = extHeaderSerializer.Serialize (ext);
			if (extensionHeaderData.Length != 12)
				throw new ArgumentException ("serialized Calviria RTP header must be 12 bytes");

			var extensionHeaderIdentifier = 0x03;
			//U- law RTP pyload type
			var payloadType = 0x15;
			var extensionHeader = new RTPExtensionHeader ((uint)payloadType, (uint)extensionHeaderIdentifier, extensionHeaderData);
			session.Serialize (extensionHeader, samples, sourceId, false, stream);

			// The stream is reused without being truncated, so the length comes from Position
			// after writing. This keeps leftover bytes of a longer earlier chunk out of the
			// result.
			var audioPacket = new byte[stream.Position];
			stream.Position = 0;
			stream.Read (audioPacket, 0, audioPacket.Length);

			return audioPacket;
		}

		public void Unserialize (byte[] bytes, IPEndPoint endpoint)
		{
			RTPPacket packet = null;

            try
            {
                // A malformed datagram is logged and dropped, and no event is raised.
                packet = serializer.Unserialize(bytes);
            }
            catch (Exception ex)
            {
                CalviriaLogger.Error("CalviriaRTPSession.Unserialize: unserializing RTP packet, " + ex);
            }

			if (packet != null)
            {
                // Decoding yields two bytes per input byte. A payload type other than 0 or 8
                // leaves this zero-filled buffer in place, so handlers receive silence of that
                // length.
                byte[] outputBuffer = new byte[packet.Audio.Length * 2];

                switch (packet.Header.PayloadType)
                {
                    case ULaw:
                        MuLawDecoder.MuLawDecode(packet.Audio, out outputBuffer);
                        break;
                    case ALaw:
                        ALawDecoder.ALawDecode(packet.Audio, out outputBuffer);
                        break;
                }

               
				if(AudioReceived != null)
				{
                    AudioReceived(outputBuffer, endpoint);
				}
			}
		}

		public class SerializedAudioPacket
		{
			public byte[] PacketData { get; private set; }

			public SerializedAudioPacket(byte[] audioPacket)
			{
				this.PacketData = audioPacket;
			}
		}
    }
}
