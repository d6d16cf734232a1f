using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to send the radio a request to disable gps auto reporting.
    /// </summary>
    public class Gps_DisableAutoReportPacket : _TargetedTxPacket
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="fleet_id"></param>
        /// <param name="unit_id"></param>
        public Gps_DisableAutoReportPacket(int fleet_id, int unit_id) : base(fleet_id, unit_id)
        {
        }
    }
}
