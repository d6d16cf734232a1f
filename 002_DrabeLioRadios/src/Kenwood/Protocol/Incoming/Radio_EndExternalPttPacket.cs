/*
 * Incoming packet type that declares no members beyond those of KenwoodRxPacket.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Radio_EndExternalPttPacket : KenwoodRxPacket
    {
    }
}
