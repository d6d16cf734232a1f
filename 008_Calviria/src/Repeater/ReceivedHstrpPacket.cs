using System.Net;

namespace Calviria.Repeater
{
    /// <summary>
    ///     Packet received.
    /// </summary>
    /// <param name="packet">the packet received</param>
    /// <param name="endpoint">the endpoint the packet was received from</param>
    public delegate void ReceivedHstrpPacket(ICalviriaRepeaterServiceSocket socket, HSTRPPacket packet, IPEndPoint endpoint);
}
