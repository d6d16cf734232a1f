/*
 * Outgoing packet type that declares no members beyond those of KenwoodTxPacket.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class StatusReport_EnableKeysPacket : KenwoodTxPacket { }
}
