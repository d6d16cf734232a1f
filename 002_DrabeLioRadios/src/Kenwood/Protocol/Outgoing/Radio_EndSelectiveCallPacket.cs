using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// Ends a selective call addressed by fleet and unit id; the targeting is handled by the base
    /// packet.
    /// </summary>
    public class Radio_EndSelectiveCallPacket : _TargetedTxPacket
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="fleet_id"></param>
        /// <param name="unit_id"></param>
        public Radio_EndSelectiveCallPacket(int fleet_id, int unit_id) : base(fleet_id, unit_id)
        {
        }
    }
}
