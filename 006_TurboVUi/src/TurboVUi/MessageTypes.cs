using System;
using CustomSerializer;

namespace TurboVUi
{
    /// <summary>
    /// The type ids of every class that crosses the client/server wire, top-level or inside an
    /// array or list. Server and clients register the same table. Ids are the index + 100: add new
    /// types at the end, never reorder.
    /// </summary>
    public static class MessageTypes
    {
        static readonly Type[] types =
        {
            // ServerMessages.cs
            typeof(ServerConnectMsg), typeof(ServerConnectVersionMsg), typeof(LoginRequest), typeof(LoginReply),
            typeof(RadioStateChangeMsg), typeof(RadioDisplayMsg), typeof(RequestToSendAudioMsg), typeof(RequestToSendAudioReplyMsg),
            typeof(AudioStreamBeginMsg), typeof(AudioStreamDataMsg), typeof(AudioStreamEndMsg), typeof(CallStatsMsg),
            typeof(PressButtonMsg), typeof(IndicatorUpdateMsg), typeof(IndicatorsUpdateMsg), typeof(IndicatorsUpdateMsgV2),
            typeof(IndicatorGaugesUpdateMsg), typeof(IndicatorUpdateMsgV2), typeof(IndicatorGaugeUpdateMsg), typeof(CallAlertMsg),
            typeof(CallAlertReplyMsg), typeof(ExitCallAlertMsg), typeof(RemoveHistoryEventMsg), typeof(CallStatusChangeMsg),
            typeof(ReceiveTextMsg), typeof(AckTextMsg), typeof(SendTextMsg), typeof(OnSendTextMsg),
            typeof(UserAvailabilityStruct), typeof(UserAvailabilityStructV2), typeof(UserStatusChangeMsg), typeof(UserStatusChangeMsgV2),
            typeof(UpdateMobileGpsInfoMsg), typeof(MobileGpsInfo), typeof(PCUserExAvailableMsg), typeof(PCUserExUnavailableMsg),
            typeof(ChangePasswordMsg), typeof(ServerReplyMsg), typeof(GetServerSettingsMsg), typeof(ConfigUserAccountsMsg),
            typeof(ConfigGeneralSettingsMsg), typeof(DisconnectClientMsg), typeof(UpdateRadioStateMsg), typeof(EmergencyReceiveMsg),
            typeof(EmergencyStateMsg), typeof(SendEmergencyMsg), typeof(ScanStateMsg), typeof(MonitorStateMsg),
            typeof(PwrStateMsg), typeof(ChannelZoneStateMsg), typeof(RestartRadioMsg),
            // GatewaySettingsMsg.cs
            typeof(GatewaySettingsReplyMsg), typeof(GatewaySettingsMsg), typeof(GetGatewaySettingsMsg), typeof(SetGatewaySettingsMsg),
            // ICUGetSettingsResponse.cs
            typeof(ICUGetSettingsResponse), typeof(ICURadioAlias), typeof(ICUSetSettings), typeof(RTPSettings),
            typeof(RTPDestination), typeof(ICUUserAccount), typeof(GenericZone), typeof(GenericChannel),
            typeof(GeneralSettings), typeof(ICUSetSettingsResponse),
            // WireTypes.cs, Messages.cs
            typeof(User), typeof(PCUserEx), typeof(UserAccount), typeof(RadioAlias),
            typeof(NetworkInfo), typeof(Zone), typeof(Channel), typeof(AudioID),
            typeof(PCMAudioFormat), typeof(SetClientModeMsg), typeof(ClientNotifyMsg), typeof(ExitClientApplicationMsg),
            typeof(PatchUpdateMsg), typeof(SendTextMsgV2), typeof(TextHistoryEvent), typeof(TextHistoryEventV2),
            typeof(GWHistoryEvent), typeof(GWTextHistoryEvent), typeof(GWTextHistoryEventV2), typeof(ICUProbe),
            typeof(ICUProbeResponse), typeof(ICUGetSettings),
        };

        static bool registered;

        /// <summary>
        /// Registers the table with CompactSerializer; later calls do nothing.
        /// </summary>
        public static void RegisterAll()
        {
            lock (types)
            {
                if (registered)
                    return;
                for (int i = 0; i < types.Length; i++)
                    CompactSerializer.RegisterType(100 + i, types[i]);
                registered = true;
            }
        }
    }

    /// <summary>
    /// The gateway's version, which the code does not give: set here once. The server reports it
    /// and its patch client logs in with it.
    /// </summary>
    public static class GatewayVersion
    {
        public const int Major = 8;
        public const int Minor = 0;
        public const int Build = 0;
    }
}
