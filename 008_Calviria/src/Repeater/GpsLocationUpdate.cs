using System.Net;

namespace Calviria.Repeater
{
    /// <summary>
    /// Handler to signify the receipt of a GPS location.
    /// </summary>
    /// <param name="radioIp">the IP address from the radio that the text was sent from</param>
    /// <param name="info">the GPS information reported</param>
    public delegate void GpsLocationUpdate(IPAddress radioIp, CalviriaRepeaterGPSService.GPSInfo info);
}
