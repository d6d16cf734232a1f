/*
 * Reports the horn alert state as a bool, passed unchanged to _StateChangePacket.
 */
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
	public class Status_HornAlertStatePacket : _StateChangePacket
	{
		public Status_HornAlertStatePacket(bool state) : base(state)
		{
			
		}
	}
}
