/*
 * Outgoing packet that sends a status number to a digital target of the given ID type.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Data_SendDigitalStatusMessagePacket
        : _TargetedDigitalTxPacket
    {
        public Data_SendDigitalStatusMessagePacket(DigitalIdType target_type, int target_id, int status_id)
            : base(target_type, target_id)
        {
            // Accepts 1 to 207 or exactly 226. For example, 0 and 208 throw and 226 passes.
            if (status_id != 226 && (status_id < 1 || status_id > 207))
                throw new KenwoodPacketErrorException("Invalid value for StatusId. StatusId can only be 226 or between 1 and 207.");

            // Creates the slot that StatusId reads and writes as Data[2]; the -1 is replaced at
            // once.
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
