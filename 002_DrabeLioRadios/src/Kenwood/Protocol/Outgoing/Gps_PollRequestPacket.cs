/*
 * Outgoing GPS poll for one fleet and unit. Both ids pass unchanged to _TargetedTxPacket, with no
 * further fields.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Gps_PollRequestPacket : _TargetedTxPacket
	{
		public Gps_PollRequestPacket(int fleet_id, int unit_id) :
			base(fleet_id, unit_id)
		{
			
		}
	}
}
