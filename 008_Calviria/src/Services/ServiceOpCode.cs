using System;

namespace Calviria.Services
{
    public enum ServiceOpCode : UInt16
    {
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// 
        /// Makes a private call or group call.
        /// </summary>
        CallRequest = 0x841,
        /// <summary>
        /// Replies usually equal the request with bit 0x8000 set, e.g. CallRequest 0x841 gives
        /// CallReply 0x8841.
        /// </summary>
        CallReply = 0x8841,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RemoveRadioRequest = 0x842,
        RemoveRadioReply = 0x8842,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// Deals with call priority for transmitting.  Will terminate a call 
        /// already in progress from another radio.
        /// </summary>
        PriorityInteruptRequest = 0x456,
        PriorityInteruptReply = 0x8456,
        /// <summary>
        /// MsgHeader for this is 0x24.
        /// </summary>
        BroadcastStatusConfigRequest = 0x10C9,
        /// <summary>
        /// Here the reply also drops the 0x1000 bit: 0x10C9 becomes 0x80C9, not 0x90C9.
        /// </summary>
        BroadcastStatusConfigReply = 0x80C9,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        BroadcastTxStatus = 0xB843,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        BroadcastRxStatus = 0xB844,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RepeaterBroadcastTxStatus = 0xB845,
        /// <summary>
        /// MsgHeader for this is 0x24.
        /// </summary>
        AnalogBroadcastStatusConfigRequest = 0x1A00,
        /// <summary>
        /// Same pattern as BroadcastStatusConfig: 0x1A00 is answered with 0x8A00.
        /// </summary>
        AnalogBroadcastStatusConfigReply = 0x8A00,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        AnalogBroadcastTransmitReceiveStatus = 0xBA01,
        /// <summary>
        /// MsgHeader for this is 0x26.
        /// </summary>
        ButtonAndKeyboardOperationRequest = 0x41,
        ButtonAndKeyboardOperationReply = 0x8041,
        ChannelStatusOrParamCheck = 0xE7,
        ChannelStatusOrParamCheckReply = 0x80E7,
        /// <summary>
        /// MsgHeader for this is 0x25.
        /// </summary>
        ChannelAliasRequest = 0x131,
        ChannelAliasReply = 0x8131,
        /// <summary>
        /// MsgHeader for this is 0x1E.
        /// </summary>
        RadioIpAndIdQuery = 0x452,
        RadioIpAndIdReply = 0x8452,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RadioMessageQueryRequest = 0x201,
        RadioMessageQueryReply = 0x8201,
        /// <summary>
        /// Like BroadcastStatusConfig, its reply is 0x80C7, not 0x90C7.
        /// </summary>
        RadioStatusConfigRequest = 0x10C7,
        RadioStatusConfigReply = 0x80C7,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RadioStatusReport = 0xB0C8,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RadioDisable = 0x849,
        RadioDisableAck = 0x8849,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RadioEnable = 0x84A,
        RadioEnableAck = 0x884A,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RadioCheck = 0x833,
        RadioCheckAck = 0x8833,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        RemoteMonitor = 0x834,
        RemoteMonitorAck = 0x8834,
        /// <summary>
        /// MsgHeader for this is 0x21.
        /// </summary>
        AlertCall = 0x835,
        AlertCallAck = 0x8835,
        ZoneAndChannelOperationRequest = 0xC4,
        ZoneAndChannelOperationReply = 0x80C4,
        FunctionEnableDisableRequest = 0xEE,
        FunctionEnableDisableReply = 0x80EE,
        FunctionStatusCheckRequest = 0xED,
        FunctionStatusCheckReply = 0x80ED,
        RadioConnectLoginRequest = 0xCA,
        RadioConnectLoginReply = 0x80CA,
        RadioConnectLogoutRequest = 0xCB,
        RadioConnectLogoutReply = 0x80CB,
        /// <summary>
        /// MsgHeader for this is 0x23.
        /// 
        /// Registers a radio online.
        /// </summary>
        RadioOnlineRegistrationRequest = 0x03,
        /// <summary>
        /// Registration codes follow their own scheme: request 0x03 is answered with 0x80, and
        /// status check 0x02 with 0x82.
        /// </summary>
        RadioOnlineRegistrationAnswer = 0x80,
        /// <summary>
        /// MsgHeader for this is 0x23.
        /// 
        /// Sent by a radio going signaling it is about to go offline.
        /// </summary>
        RadioOfflineRequest = 0x01,
        /// <summary>
        /// MsgHeader for this is 0x23.
        /// 
        /// Request from the repeater to check the status of the radio.  The radio must register again if this is sent
        /// to keep its status online.
        /// </summary>
        RadioOnlineStatusCheckRequest = 0x02,
        RadioOnlineStatusCheckAnswer = 0x82,
        /// <summary>
        /// MsgHeader for this is 0x28.
        /// </summary>
        PrivateMessageTransmission = 0xA1,
        /// <summary>
        /// Text acks add one to the transmission code instead of setting 0x8000.
        /// </summary>
        PrivateMessageAck = 0xA2,
        /// <summary>
        /// MsgHeader for this is 0x28.
        /// </summary>
        GroupMessageTransmisson = 0xB1,
        GroupMessageAck = 0xB2,
        /// <summary>
        /// MsgHeader for this is 0x28.
        /// </summary>
        StandardLocationImmediateReport = 0xA002,
        /// <summary>
        /// Here the request is 0xA001 and its report 0xA002.
        /// </summary>
        StandardLocationImmediateRequest = 0xA001,
        TriggeredLocationReport = 0xC003,
        /// <summary>
        /// MsgHeader for this is 0x28.
        /// </summary>
        ConditionTriggeredReportingRequest = 0xD001,
        /// <summary>
        /// Condition-triggered codes run in sequence: request 0xD001, reply 0xD002, then reports
        /// 0xD003.
        /// </summary>
        ConditionTriggeredLocationReportReply = 0xD002,
        ConditionTriggeredLocationReport = 0xD003,
        EmergencyLocationReport = 0xB003
    }
}
