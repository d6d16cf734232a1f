/*
 * Lists six repeater service kinds: RRS, GPS, TMS, radio control, telemetry and voice.
 */
namespace Calviria.Repeater
{
    public enum ServiceType
    {
        RRS,
        GPS,
        TMS,
        RadioControlProtocol,
        Telemetry,
        Voice
    }
}
