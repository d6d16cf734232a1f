using System.Net;

namespace Calviria.Mobile
{
    /// <summary>
    /// Radio status update handler delegate. Used when either a radio comes online or goes offline.
    /// </summary>
    /// <param name="radioIP">IP address of the radio online or offline</param>
    /// <param name="isOnline">represents whether the radio is online or not</param>
    public delegate void RadioStatusUpdateHandler(IPAddress radioIP, bool isOnline);
}
