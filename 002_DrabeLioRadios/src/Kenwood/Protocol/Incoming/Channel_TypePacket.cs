/*
 * Incoming packet holding one channel's mode and system mode, both set only through the
 * constructor. The channel loader copies the two properties into the channel it is assembling when
 * this packet arrives.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Channel_TypePacket
        : KenwoodRxPacket
    {
        public Channel_TypePacket(Common.DataTypes.ChannelMode channel_type, Common.DataTypes.SystemMode system_mode)
        {
            this.ChannelType = channel_type;
            this.SystemMode = system_mode;
        }

        Common.DataTypes.ChannelMode channel_type;
        public Common.DataTypes.ChannelMode ChannelType
        {
            get { return channel_type; }
            private set { channel_type = value; }
        }

        Common.DataTypes.SystemMode system_mode;
        public Common.DataTypes.SystemMode SystemMode
        {
            get { return system_mode; }
            private set { system_mode = value; }
        }
    }
}
