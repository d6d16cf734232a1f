using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// Get the GPS update interval for a digital radio unit.
    /// </summary>
    public class Gps_DigitalGetUpdateIntervalPacket : _TargetedDigitalTxPacket
    {
        /// <summary>
        /// The target id type and id are passed straight to the targeted base. This packet adds no
        /// data of its own.
        /// </summary>
        public Gps_DigitalGetUpdateIntervalPacket(DigitalIdType target_type, int target_id) : base(target_type, target_id)
        {
        }
    }
}
