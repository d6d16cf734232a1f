namespace TurboVUi
{
    // The wire carries each enum as its underlying value; settings files carry the name. Where
    // the files spell one value two ways, the second name is an alias of the first.

    public enum LICENSE_TYPE
    {
        SOLO,
        CONSOLE,
        CONTROL_ROOM,
    }

    public enum LOGIN_REPLY
    {
        SUCCESSFUL,
        DEMO_SUCCESSFUL,
        FAILED_USERNAME,
        FAILED_PASSWORD,
        FAILED_BAD_VERSION,
        FAILED_INVALID_MAC,
        FAILED_INVALID_PATCH,
        NO_LICENSE_KEY,
        FAILED_DISPATCH_CLIENT_LIMIT_REACHED,
        NOT_AUTHORIZED,
    }

    public enum ClientMode
    {
        NORMAL,
        BACKGROUND,
    }

    public enum AudioFormatCompression
    {
        NONE,
        None = NONE,
        MSGSM610,
    }

    public enum MobileMappingMode
    {
        LowAccuracy,
        MotoTRBO,
    }

    /// <summary>
    /// The radio the gateway drives; the licence decides it.
    /// </summary>
    public enum RadioConnectionType
    {
        None,
        Analog4Wire,
        Kenwood,
        MotoTrbo,
        CalviriaRepeater,
        CalviriaMobile,
    }

    public enum ICU_ERROR
    {
        ERROR_NONE,
        ERROR_AUTHENTICATION,
        ERROR_SCANENABLED,
        ERROR_RADIOBUSY,
        ERROR_NETWORK_SETTINGS,
        ERROR_BADLICENSE,
        ERROR_LICENSE_DENIED,
    }

    public enum ICURadioAliasType
    {
        INDIVIDUAL,
        Private = INDIVIDUAL,
        GROUP,
    }

    public enum CalviriaRepeaterType
    {
        DIGITAL,
        Digital = DIGITAL,
        ANALOG,
    }

    public enum CalviriaRepeaterSlotType
    {
        SingleSlot,
        SLOT_DIGITAL2,
    }

    public enum CalviriaCallType
    {
        Private,
        Group,
        All,
    }

    public enum RepeaterSlot
    {
        Slot1,
        Slot2,
    }

    public enum GPS_MODE
    {
        AUTO,
        GPS_MODE_POLL_ALL,
    }

    /// <summary>
    /// Which level of an I/O line means active.
    /// </summary>
    public enum IOActiveState
    {
        ActiveLow,
        Low = ActiveLow,
        ActiveHigh,
        OPEN = ActiveHigh,
    }

    public enum RTPEncodingType
    {
        GSM,
        CT_16HI,
    }

    public enum USER_AVAILABILITY_STATUS
    {
        UNAVAILABLE,
        UA_STATUS_ONLINE,
        UA_STATUS_OFFLINE,
    }

    public enum AUDIO_DIRECTION
    {
        D2C,
    }

    public enum CALL_DIRECTION
    {
        CD_NO_CALL,
        CD_MONITOR,
        CD_TRANSMIT,
        CD_HANG,
        CD_CLEAR,
        INBOUND,
        OUTBOUND,
    }

    /// <summary>
    /// A byte: the radio's display codes 0, 1, 2 are Left, Right, Center (RadioDisplayMsg's byte
    /// constructor casts them).
    /// </summary>
    public enum TextAlign : byte
    {
        Left,
        Right,
        Center,
    }

    /// <summary>
    /// A byte: the radio's display codes 0, 1, 2 are Normal, Double, Triple.
    /// </summary>
    public enum TextSize : byte
    {
        Normal,
        Double,
        Triple,
        Small,
        Large,
        Size2,
        SizeA,
        SizeB,
    }

    public enum IndicatorIdType
    {
        Unknown,
        Activity1,
        Activity2,
        Activity3,
        ActivityLoBat,
        Aux1,
        Aux2,
        Aux3,
        Aux4,
        Aux5,
        Aux6,
        Aux7,
        CbForced,
        CbGps,
        CbHome,
        CbOk,
        CbPrivate,
        CbText,
        Emergency,
        GaugeChannelSelect,
        GaugeZoneSelect,
        MenuNext,
        MenuPrevious,
        MenuUpDown,
        Monitor,
        Phone,
        Priority,
        Scan,
    }

    public enum MobileGpsStatus
    {
        NoInformationAvailable,
    }

    public enum CHANNEL_TYPE
    {
        CT_DIGITAL,
    }

    // Carried by messages whose values no code names yet.
    public enum AudioStreamType { }
    /// <summary>
    /// A text's state in the gateway's queue.
    /// </summary>
    public enum GwTMSSStatus
    {
        tmsstScheduled,
        tmsstQueued,
        tmsstSending,
        tmsstWaitingAck,
        tmsstSuccess,
        tmsstFail,
        tmsstFailAckTimeout,
    }

    public enum SERVER_REPLY
    {
        SUCCESS,
        FAILED,
    }
    public enum SERVER_SETTINGS { }
    public enum GatewaySettingsReplyEnum
    {
        SUCCESS,
        FAILED,
    }

    /// <summary>
    /// The group of an import that a settings field belongs to (ImportSettingGroupAttribute).
    /// </summary>
    public enum ImportSettingGroup
    {
        Ignore,
        General,
        UserAccounts,
        ZonesChannels,
        RadioAliases,
    }
}
