using Calviria.Services.RadioControl;

namespace Calviria.Repeater
{
    /// <summary>
    /// PCM voice (8 kHz, 16-bit mono) for the repeater's voice port, with the call details that
    /// go into each RTP packet's extension header.
    /// </summary>
    public class VoicePacket
    {
        public byte[] Audio { get; private set; }
        public bool IsLastPacket { get; private set; }
        public byte Slot { get; private set; }
        public uint DestinationRadioId { get; private set; }
        public CallType CallType { get; private set; }

        public VoicePacket(byte[] audio, bool isLastPacket, byte slot, uint destinationRadioId, CallType callType)
        {
            Audio = audio;
            IsLastPacket = isLastPacket;
            Slot = slot;
            DestinationRadioId = destinationRadioId;
            CallType = callType;
        }
    }

    /// <summary>
    /// The call details carried in the RTP extension of every voice packet.
    /// </summary>
    public class CalviriaRTPHeaderExtension
    {
        public byte Slot { get; private set; }
        public bool CallEnded { get; private set; }
        public uint SourceId { get; private set; }
        public uint DestId { get; private set; }
        public CallType CallType { get; private set; }

        public CalviriaRTPHeaderExtension(byte slot, bool callEnded, uint sourceId, uint destId, CallType callType)
        {
            Slot = slot;
            CallEnded = callEnded;
            SourceId = sourceId;
            DestId = destId;
            CallType = callType;
        }
    }

    /// <summary>
    /// Writes the 12-byte extension: slot, end-of-call flag (0x01), call type, a reserved zero
    /// byte, then the source and destination ids, 4 bytes each big-endian as the rest of RTP.
    /// The code gives only the size and the fields; this order is chosen and the repeater
    /// stand-in reads it the same way.
    /// </summary>
    public class CalviriaRTPHeaderExtensionSeralizer
    {
        public byte[] Serialize(CalviriaRTPHeaderExtension ext)
        {
            var bytes = new byte[12];
            bytes[0] = ext.Slot;
            bytes[1] = (byte)(ext.CallEnded ? 1 : 0);
            bytes[2] = (byte)ext.CallType;
            WriteUInt32(bytes, 4, ext.SourceId);
            WriteUInt32(bytes, 8, ext.DestId);
            return bytes;
        }

        private static void WriteUInt32(byte[] bytes, int offset, uint value)
        {
            for (int i = 0; i < 4; i++)
                bytes[offset + i] = (byte)(value >> (24 - 8 * i));
        }
    }
}
