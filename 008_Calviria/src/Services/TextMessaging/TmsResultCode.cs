/*
 * Defines single-byte text messaging result codes, where the value 2 has no name.
 */
namespace Calviria.Services.TextMessaging
{
    public enum TmsResultCode : byte
    {
        OK = 0,
        Fail,
        /// <summary>
        /// Counting on from 3 makes ChannelBusy 4 and TxInterrupted 12.
        /// </summary>
        InvalidParam = 0x03,
        ChannelBusy,
        RxOnly,
        LowBattery,
        PllUnlock,
        PrivateCallNoAck,
        RepeaterWakupError,
        NoContact,
        TxDeny,
        TxInterrupted
    }
}
