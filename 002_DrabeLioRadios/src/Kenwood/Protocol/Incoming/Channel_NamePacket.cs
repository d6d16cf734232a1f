/*
 * Carries a zone name and a channel name received from the radio. Both are set only in the
 * constructor and stored as given, with no check for null or empty values.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Channel_NamePacket : KenwoodRxPacket
    {
        private string _ZoneName;
        public string ZoneName
        {
            get { return _ZoneName; }
            private set { _ZoneName = value; }
        }

        private string _ChannelName;
        public string ChannelName
        {
            get { return _ChannelName; }
            private set { _ChannelName = value; }
        }

        public Channel_NamePacket(string zone_name, string channel_name)
        {
            this.ZoneName = zone_name;
            this.ChannelName = channel_name;
        }
    }
}
