/*
 * Byte result codes for data delivery; zero is OK, and nonzero values name specific failures such
 * as timeouts or denied transmits.
 */
namespace Calviria.Services.DataDelivery
{
    public enum DataDeliveryResultCode : byte
    {
        OK = 0x0,
        FAIL = 0x1,
        LimitTimeout = 0x4,
        NoAck = 0x05,
        ErrorAck = 0x06,
        RepeaterWakupFail = 0x07,
        Tx_Interrupted = 0x08,
        Tx_Deny = 0x09,
        InvalidParam = 0x0a
    }
}
