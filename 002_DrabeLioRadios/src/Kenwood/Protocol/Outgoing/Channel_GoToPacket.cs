/*
 * Builds an outgoing command that moves the radio to a zone and channel. Both numbers are kept in
 * Data, zone at index 0 and channel at index 1.
 */
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Channel_GoToPacket : KenwoodTxPacket
    {
        public Channel_GoToPacket(int zone, int channel)
        {
            // Both numbers must lie in 1 to 999. A value of 0 or 1000 throws before Data is
            // touched, so no half-filled packet is built.
            if (zone < 1 || zone > 999)
                throw new KenwoodPacketErrorException("Invalid value for ZoneId. ZoneId can only be between 1 and 999.");
            if (channel < 1 || channel > 999)
                throw new KenwoodPacketErrorException("Invalid value for ChannelId. ChannelId can only be between 1 and 999.");

            // These two placeholder entries create slots 0 and 1 before the private setters write
            // zone and channel into them by index.
            Data.Add(-1);
            Data.Add(-1);
            this.ZoneId = zone;
            this.ChannelId = channel;
        }

        public int ZoneId
        {
            get
            {
                return (int)Data[0];
            }
            private set
            {
                Data[0] = value;
            }
        }
        public int ChannelId
        {
            get
            {
                return (int)Data[1];
            }
            private set
            {
                Data[1] = value;
            }
        }
    }
}
