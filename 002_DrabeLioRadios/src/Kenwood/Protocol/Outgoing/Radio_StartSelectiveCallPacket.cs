using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    // Command sent to high end Kenwood model radios (such as the NEXEDGE series mobiles). Starts a selective call to a designated radio.
    public class Radio_StartSelectiveCallPacket : _TargetedTxPacket
    {
        // Creates a packet targeting the supplied fleet and unit.
        public Radio_StartSelectiveCallPacket(int fleet_id, int unit_id)
            : base(fleet_id, unit_id)
        {

        }
    }
}
