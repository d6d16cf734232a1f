/*
 * Outgoing packet that sends a status number to a fleet and unit.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Data_SendStatusMessagePacket
        : _TargetedTxPacket
    {
        public Data_SendStatusMessagePacket(int fleet_id, int unit_id, int status_id)
            : base(fleet_id, unit_id)
        {
            // Valid values are 10–80 and 87–92; 81 through 86 and anything outside 10–92 throw.
            if (status_id < 10 || status_id > 92 || (status_id > 80 && status_id < 87))
                throw new KenwoodPacketErrorException("Invalid value for StatusId. StatusId can only be between 10 and 80 or 87 and 92.");

            // The -1 fills the slot that StatusId reads as Data[2] until the setter below replaces
            // it.
            Data.Add(-1);

            StatusId = status_id;
        }

        public int StatusId
        {
            get { return (int)Data[2]; }
            private set { Data[2] = value; }
        }
    }
}
