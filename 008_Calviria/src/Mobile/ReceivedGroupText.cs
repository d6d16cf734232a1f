using System.Net;

namespace Calviria.Mobile
{
    /// <summary>
    /// Handler to signify the sending and receipt of a group text.
    /// </summary>
    /// <param name="from">the IP address from the radio that the text was sent from</param>
    /// <param name="groupId">the ID of the talkgroup (or group call) that the radio is a part of</param>
    /// <param name="msg">the message in plain ASCII</param> 
    public delegate void ReceivedGroupText(IPAddress from, uint groupId, string msg);
}
