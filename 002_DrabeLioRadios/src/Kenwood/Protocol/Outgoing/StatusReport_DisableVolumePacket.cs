/*
 * Has no fields, so only its type tells it apart from other outgoing packets.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class StatusReport_DisableVolumePacket : KenwoodTxPacket
	{
	}
}
