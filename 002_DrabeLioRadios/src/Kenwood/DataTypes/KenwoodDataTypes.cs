using System;

namespace DrabeLio.Radios.Kenwood.DataTypes
{
    // Values that go on the wire. An int enum is sent as the character of its value (the object
    // encoder and decoder take the character code), a byte enum as the raw byte. The protocol's
    // own characters are not in the code; these are chosen once here, and the stand-in radio of
    // the tests speaks them.

    /// <summary>
    /// The first byte of the radio's reply to a command. A byte: the connection tests the first
    /// byte of every packet against these values to tell replies from unsolicited packets.
    /// </summary>
    public enum ResponseCode : byte
    {
        None = 0,
        Success = (byte)'0',
        Fail = (byte)'1',
        Acknowledged = (byte)'2',
        Stunned = (byte)'3',
    }

    /// <summary>
    /// The command characters (the first one to three characters of a packet).
    /// </summary>
    public enum CommandCode
    {
        DigitalCommand = 'd',
        TranceiverStatusUpdate = 'T',
        GpsCommand = 'g',
        RemoteFunction = 'r',
        FollowChannelSetting = 'f',
        Cancel = 'x',
        StartCall = 'A',
        EndCall = 'C',
        StartSelectiveCall_BOT = 'B',
        EndSelectiveCall_EOT = 'E',
        GroupCall = 'G',
        CallerId = 'I',
        AcceptCall = 'a',
        ShortTextMessage = 'S',
        LongTextMessageOrEsnResponse = 'L',
        ContactStatusMessage = 'U',
        PollStatus = 'P',
        EsnDataRequest = 'N',
        GpsResponse = 'Q',
        GoToZoneChannel = 'Z',
        SetVolume = 'V',
        KeyCommand = 'M',
        KeyCommandWithCondition = 'm',
        SquelchOpen = 'O',
        AudioMute = 'u',
        HornAlert = 'h',
        Stun = 's',
        EmergencyReport = 'e',
        RxConditionsReport = 'X',
        TxConditionsReport = 'Y',
    }

    public enum DigitalIdType
    {
        Unit = 'U',
        Group = 'G',
        Broadcast = 'B',
        AllCall = 'A',
    }

    /// <summary>
    /// The kind of ESN data asked for or received; distinct from the DigitalIdType characters.
    /// </summary>
    public enum EsnTypeCode
    {
        Kenwood = '0',
        Nexedge = '1',
        MPT = '2',
        P25 = '3',
    }

    public enum TransceiverStatus_OptionCode
    {
        IncludeNone = '0',
        IncludeFunctionInfo = 'A',
    }

    public enum KeyAction
    {
        Press = '0',
        Hold = '1',
        Hold2 = '2',
        Hold3 = '3',
        Release = '4',
    }

    public enum KeyActionForCondition
    {
        Press = '0',
        Hold = '1',
        Release = '4',
    }

    /// <summary>
    /// The radio's keys; None is no key.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        ChGidUp = 'a',
        ChGidDown = 'b',
        ZoneUp = 'c',
        ZoneDown = 'd',
        SquelchOff = 'e',
        Scan1 = 'f',
        Emergency = 'g',
        RFPowerLow = 'h',
        PF_RightUp = 'i',
        PF_RightDown = 'j',
    }

    /// <summary>
    /// What a status number means. Analog numbers below 80 and digital numbers up to 207 are
    /// user-defined; the others are these values (digital names start with "Digital").
    /// </summary>
    public enum StatusMessageType
    {
        UserDefined = 0,
        DigitalUserDefined = 1,
        Unspecified = 2,
        Default = 80,
        Emergency_Stationary = 95,
        Emergency_Motion = 96,
        Emergency_LoneWorker = 97,
        Emergency_ManDown = 98,
        Emergency = 99,
        DigitalEmergency_Stationary = 225,
        DigitalEmergency_Motion = 226,
        DigitalEmergency_LoneWorker = 227,
        DigitalEmergency_ManDown = 228,
        DigitalEmergency = 229,
    }

    // The function report's four bytes are bit sets. Every reported byte also carries 0x80, so
    // that no byte of a packet is a frame character.

    [Flags]
    public enum FuncData_Byte1Codes : byte
    {
        HornAlert = 0x01,
        TA = 0x02,
        Scrambler = 0x04,
        Emergency = 0x08,
        DataMode = 0x10,
        PublicAddress = 0x20,
        AddCh = 0x40,
    }

    [Flags]
    public enum FuncData_Byte2Codes : byte
    {
        CallIcon = 0x01,
        MonIcon = 0x02,
        ScanIcon = 0x04,
        ExtSpIcon = 0x08,
        OptionIcon = 0x10,
        AuxA = 0x20,
        AuxB = 0x40,
    }

    [Flags]
    public enum FuncData_Byte3Codes : byte
    {
        OstIcon = 0x01,
        MailIcon = 0x02,
        ZoneAddIcon = 0x04,
        ChAddIcon = 0x08,
    }

    [Flags]
    public enum FuncData_Byte4Codes : byte
    {
        GreenLed = 0x01,
        RedLed = 0x02,
        OrangeLed = 0x04,
    }
}
