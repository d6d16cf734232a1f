using System;
using System.Linq;

namespace Calviria.Services.RadioControl
{
    /// <summary>
    /// Type of Call, values from 0 through 8 (single byte)
    /// </summary>
    public enum CallType : byte
    {
        Private = 0,
        PRIVATE = Private,
        Group,
        AllCall,
        All = AllCall,
        EmergencyGroup,
        RemoteMonitor,
        /// <summary>
        /// Reserve holds value 5 so the priority call types stay at 6, 7 and 8.
        /// </summary>
        Reserve,
        PriorityPrivate,
        PriorityGroup,
        PriorityAllCall
    }

    /// <summary>
    /// Status and Param to query (single byte).
    /// </summary>
    public enum ChannelStatusOrParamCheckTarget : byte
    {
        AllChannelInfo = 0,
        SquelchLevel,
        CTCSSMatchStatus,
        PowerLevel,
        TxFrequency,
        RxFrequency,
        TxAllow,
        ChannelMode,
        TalkaroundStatus,
        RSSI,
        CarrierStatus,
        MicStatus,
        VolumeLevel,
        /// <summary>
        /// Value 13 is skipped, so RentStatus is 14 and BlockStatus and EmptyChannelStatus follow
        /// as 15 and 16; inserting a member above here would shift them.
        /// </summary>
        RentStatus = 14,
        BlockStatus,
        EmptyChannelStatus
    }

    /// <summary>
    /// Radio Control Result Codes, 2 bytes.
    /// </summary>
    public enum RCPResultCode : ushort
    {
        /// <summary>
        /// Codes run 0 through 12 in declaration order; reordering members changes the numbers.
        /// </summary>
        OK = 0,
        ChannelBusy,
        RxOnly,
        LowBattery,
        PLLUnlock,
        PrivateCallnoAck,
        RepeaterWakeupFail,
        NoContact,
        IgnitionPttDisable,
        TOTRekey,
        TxDeny,
        TxInterrupted,
        InvalidParam
    }
}
