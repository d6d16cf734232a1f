/*
 * Outgoing digital stun request. The target id is always addressed as DigitalIdType.Unit, so
 * callers cannot choose another id type.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Remote_DigitalStunRadioPacket : _TargetedDigitalTxPacket
	{
		public Remote_DigitalStunRadioPacket(int target_id) :
			base(DigitalIdType.Unit, target_id)
		{
		}
	}
}
