/*
 * Defines a protobuf contract holding a gateway name (tag 1) and its channel information (tag 2).
 */
using ProtoBuf;


namespace RTPProtocol.Protobuf
{
    [ProtoContract]
    public class GatewayInfo
    {
        [ProtoMember(1)]
        public string GatewayName { get; set; }

        [ProtoMember(2)]
        public ChannelInfo ChannelInfo { get; set; }

        /// <summary>
        /// Defaults to an empty name and a new ChannelInfo, so neither property starts null.
        /// </summary>
        public GatewayInfo()
            : this("", new ChannelInfo())
        {

        }

        public GatewayInfo(string gatewayName, ChannelInfo info)
        {
            GatewayName = gatewayName;
            ChannelInfo = info;
        }
    }
}
