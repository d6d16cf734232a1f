/*
 * Callback reporting a push-location configuration result with its request ID, radio IP and
 * success flag.
 */
using System.Net;

namespace Calviria.Repeater
{
    public delegate void GpsPushLocationConfigureUpdate(uint requestId, IPAddress radioIp, bool success);
}
