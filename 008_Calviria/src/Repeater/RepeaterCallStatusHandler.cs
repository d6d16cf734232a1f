/*
 * Callback reporting a repeater call's source and destination IDs, radio status and call type.
 */
using Calviria.Services.RadioControl;

namespace Calviria.Repeater
{
    public delegate void RepeaterCallStatusHandler(uint srcId, uint dstId, CalviriaRepeaterCallControl.RadioStatus status, CallType callType);
}
