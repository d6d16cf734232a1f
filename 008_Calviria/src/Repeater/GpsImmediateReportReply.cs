/*
 * Callback reporting an immediate GPS reply with its request ID, radio IP, GPS info and success
 * flag.
 */
using System.Net;

namespace Calviria.Repeater
{
    public delegate void GpsImmediateReportReply(uint requestId, IPAddress radioIp, CalviriaRepeaterGPSService.GPSInfo info, bool success);
}
