/*
 * Reports the stun state as a bool, held by _StateChangePacket.
 */
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
	public class Status_StunStatePacket : _StateChangePacket
	{
		public Status_StunStatePacket(bool state) : base(state)
		{
			
		}
	}
}
