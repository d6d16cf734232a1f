using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /* Defines a packet that instructs the radio to return information about the received RSSI level.
     */
    public class Status_GetRSSIDataPacket : _Status_RequestInfoPacket
    {
        /// <summary>
        /// Has no fields of its own. The command it sends comes entirely from the base request
        /// packet.
        /// </summary>
        public Status_GetRSSIDataPacket()
            : base()
        {
        }
    }
}
