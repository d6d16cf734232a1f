/*
 * Outgoing status request aimed at one digital unit ID; it adds no fields beyond those the
 * targeted base packet builds.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Data_RequestDigitalStatusPacket
        : _TargetedDigitalTxPacket
    {
        public Data_RequestDigitalStatusPacket(int target_id)
            : base(DigitalIdType.Unit, target_id)
        {
        }
    }
}
