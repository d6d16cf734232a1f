/*
 * Outgoing Kenwood packet type adding nothing of its own to KenwoodTxPacket.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class StatusReport_EnableFunctionPacket : KenwoodTxPacket
    {
    }
}
