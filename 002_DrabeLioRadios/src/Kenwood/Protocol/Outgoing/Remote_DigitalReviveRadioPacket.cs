/*
 * Outgoing command aimed at one digital ID, with the target type fixed to Unit and no data of its
 * own.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Remote_DigitalReviveRadioPacket : _TargetedDigitalTxPacket
    {
        public Remote_DigitalReviveRadioPacket(int target_id)
            : base(DigitalIdType.Unit, target_id)
        {
        }
    }
}
