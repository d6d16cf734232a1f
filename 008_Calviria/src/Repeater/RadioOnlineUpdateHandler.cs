/*
 * Callback from the registration service reporting that a radio IP went online or offline.
 */
using System.Net;

namespace Calviria.Repeater
{
    public delegate void RadioOnlineUpdateHandler(CalviriaRepeaterRadioRegistrationService manager, IPAddress radioIp, bool isOnline);
}
