/*
 * Has no fields. StatusReportEnableEncoder maps this type to sub-code 'R'.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class StatusReport_EnableRSSIPacket : KenwoodTxPacket
	{
	}
}
