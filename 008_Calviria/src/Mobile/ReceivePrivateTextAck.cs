using System.Net;

namespace Calviria.Mobile
{
    /// <summary>
    /// Handler to signify the ack received for sending a private text.
    /// </summary>
    /// <param name="from">the IP address from the radio that the text was sent TO</param>
    /// <param name="sequenceId">A value that counts from 1-250</param> 
    public delegate void ReceivePrivateTextAck(bool ackTimedOut, IPAddress from, uint sequenceId);
}
