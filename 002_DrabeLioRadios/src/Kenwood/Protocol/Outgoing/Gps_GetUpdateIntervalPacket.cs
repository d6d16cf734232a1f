/*
 * Request for a radio's GPS update interval, carrying only a target fleet id and unit id.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Gps_GetUpdateIntervalPacket : BasePackets._TargetedTxPacket
    {
        public Gps_GetUpdateIntervalPacket(int fleet_id, int unit_id)
            : base(fleet_id, unit_id) { }
    }
}
