/*
 * Pairs a header with a payload, requiring both to be non-null; the payload is accepted as a byte
 * array but exposed only as object.
 */
using System;

namespace Calviria.Services
{
    public class CalviriaPacket
    {
        public CalviriaHeader Header { get; private set; }
        public object Payload { get; private set; }

        public CalviriaPacket(CalviriaHeader header, byte[] payload)
        {
            if (header == null)
                throw new ArgumentNullException("header");

            if (payload == null)
                throw new ArgumentNullException("payload");

            Header = header;
            Payload = payload;
        }
    }
}
