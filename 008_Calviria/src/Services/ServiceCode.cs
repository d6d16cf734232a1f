/*
 * Byte codes identifying each service: registration, location, text, radio control, telemetry,
 * data transmit and delivery states.
 */
namespace Calviria.Services
{
    public enum ServiceCode : byte
    {
        RadioRegistrationService = 0x11,
        LocationProtocol = 0x8,
        TextMessageProtocol = 0x9,
        RadioControlProtocol = 0x2,
        TelemetryProtocol = 0x12,
        DataTransmitProtocol = 0x13,
        DataDeliveryStates = 0x14,
    }
}
