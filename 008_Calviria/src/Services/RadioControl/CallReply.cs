/*
 * Carries the success flag of a call reply and maps it to a single byte: 0x00 for success and any
 * other value for failure.
 */
using System.IO;

namespace Calviria.Services.RadioControl
{
    public class CallReply
    {
        public bool Success { get; private set; }

        public CallReply(bool success){
            this.Success = success;
        }

        public class Serializer : CalviriaPayloadSerializer<CallReply>
        {
            public Serializer() : base(2, 0x8841) { }

            public override void Serialize(CallReply obj, Stream stream)
            {
                byte payload = (byte)(obj.Success ? 0x00 : 0x01);
                stream.WriteByte(payload);
            }

            public override CallReply Unserialize(Stream stream)
            {
                var b = stream.ReadByte();
                // ReadByte returns -1 at the end of the stream, so an empty payload throws instead
                // of producing a reply.
                if (b == -1)
                    throw new IOException("End of stream");

                var success= b == 0x00;

                var reply = new CallReply(success);
                return reply;
            }
        }
    }
}
