/*
 * Protobuf message carrying the transmitting user, receiving user and gateway details of a call,
 * sent as the protobuf-encoded extension header of an RTP packet. The three properties are written
 * as fields 1, 2 and 3.
 */
using RTPProtocol.Protobuf;
using TurboVUi;

namespace RTPProtocol.Protobuf
{
    [ProtoBuf.ProtoContract]
    public class TrboRTPHeaderExtension
    {
        private HeaderExtUser txUser;
        private HeaderExtUser rxUser;
        private GatewayInfo gwInfo;

        [ProtoBuf.ProtoMember(1)]
        public HeaderExtUser TransmittingUser
        {
            get { return txUser; }
            set { txUser = value; }
        }
        [ProtoBuf.ProtoMember(2)]
        public HeaderExtUser ReceivingUser
        {
            get { return rxUser; }
            set { rxUser = value; }
        }
        [ProtoBuf.ProtoMember(3)]
        public GatewayInfo GatewayInfo
        {
            get { return gwInfo; }
            set { gwInfo = value; }
        }
        /// <summary>
        /// The parameterless constructor fills every member with a fresh empty object, so a new
        /// instance never has null parts.
        /// </summary>
        public TrboRTPHeaderExtension()
            : this(new HeaderExtUser(), new HeaderExtUser(), new GatewayInfo()) 
        {}

        public TrboRTPHeaderExtension(HeaderExtUser txUser, HeaderExtUser rxUser, GatewayInfo gatewayInfo)
        {
            TransmittingUser = txUser;
            ReceivingUser = rxUser;
            this.GatewayInfo = gatewayInfo;
        }
    }
}
