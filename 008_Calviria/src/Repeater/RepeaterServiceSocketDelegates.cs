using System.Collections.Concurrent;
using System.Net.Sockets;

namespace Calviria.Repeater
{
    /// <summary>
    /// Handler to signify that the packet received from the socket has completed
    /// its outer layer headers (such as length) but is incomplete and needs more
    /// data from the socket.
    /// </summary>
    /// <param name="type">the type of packet received and referenced</param>
    /// <param name="packet">the resulting packet</param>
    public delegate void PacketReceived(ServiceType type, object packet);

    /// <summary>
    /// Handler to signify that the expectation is to get data and what was
    /// received wasn't what was expected. Parties handling with such should
    /// consider the connection or process dead.
    /// </summary>
    /// <param name="socket">the connection that was handling this packet</param>
    public delegate void LostConnection(RepeaterServiceSocket socket);
}
