/*
 * Callback passed the repeater service connection and the HSTRP packet it received.
 */
namespace Calviria.Repeater
{
    public delegate void PacketReceivedHandler(ICalviriaRepeaterServiceConnection connection, HSTRPPacket packet);
}
