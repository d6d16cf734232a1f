/*
 * Asks whether the radio at a given address is online, for the radio registration module. The
 * nested Serializer, built for the RadioRegistration module and RadioOnlineStatusCheckRequest
 * type, sends the address as a bare four-byte body.
 */
using Calviria.Services.RadioControl;
using Calviria.Services;
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;
using System.Net;

namespace Calviria.Services.RadioRegistration {
    public class RadioOnlineStatusCheckRequest {
        private IPAddress radioIp;
        public IPAddress RadioIp {
            get { return this.radioIp; }
            private set { this.radioIp = value; }
        }



        public RadioOnlineStatusCheckRequest(IPAddress radioIp) {

            this.RadioIp = radioIp;
        }


        public class Serializer : CalviriaPayloadSerializer<RadioOnlineStatusCheckRequest> {
            public Serializer()
                : base(CalviriaModule.RadioRegistration, RadioRegistrationPayloadType.RadioOnlineStatusCheckRequest) {
            }

            public override void Serialize(RadioOnlineStatusCheckRequest obj, Stream stream) {
                stream.Write(obj.RadioIp.GetAddressBytes(), 0, 4);
            }

            public override RadioOnlineStatusCheckRequest Unserialize(Stream stream) {
                byte[] ipBytes = new byte[4];
                // Uses a single Read call; if it returns fewer than four bytes an IOException is
                // thrown instead of reading again.
                int x = stream.Read(ipBytes, 0, 4);
                if (x != ipBytes.Length) throw new IOException("stream didn't have ip");
                return new RadioOnlineStatusCheckRequest(new IPAddress(ipBytes));


            }
        }
    }
}
