namespace Calviria.Repeater
{
    /// <summary>
    /// Server that is ready to receive HSTRP packets and to convert them
    /// into the types to send up through the stack.
    /// </summary>
    /// <param name="server">the server which changed its connection state</param>
    /// <param name="serviceType">the type of service channel now connected</param>
    /// <param name="connected">if connected or not</param>
    public delegate void CalviriaRepeaterServiceConnectionChanged(CalviriaRepeaterServer server, ServiceType serviceType, bool connected);
}
