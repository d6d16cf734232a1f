/*
 * Outgoing status request to one fleet and unit. Both ids go unchanged to _TargetedTxPacket, with
 * no other fields.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Data_RequestStatusPacket : _TargetedTxPacket
	{
		public Data_RequestStatusPacket(int fleet_id, int unit_id) :
			base(fleet_id, unit_id)
		{
		}
	}
}
