/*
 * An outgoing packet that adds no payload or behaviour of its own beyond KenwoodTxPacket.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class StatusReport_EnableDisplayPacket : KenwoodTxPacket
	{
		public StatusReport_EnableDisplayPacket()
		{
		}
	}
}
