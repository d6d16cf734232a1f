/*
 * Outgoing packet that switches off automatic GPS reports for a digital target; all of its content
 * comes from the targeted base packet.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Gps_DigitalDisableAutoReportPacket
		: _TargetedDigitalTxPacket
	{
		public Gps_DigitalDisableAutoReportPacket(DigitalIdType target_type, int target_id)
			: base(target_type, target_id)
		{
        }

	}
}
