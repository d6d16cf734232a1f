/*
 * Defines the messages passed between server and clients. Each is a class of public fields that
 * can be built with no arguments, and most also have a constructor that copies its arguments into
 * those fields. They cover connecting and login, audio send requests and the begin, data and end
 * stream messages, call and emergency status, buttons and indicators, and text messaging. They
 * also cover user availability and location, admin actions, and radio state such as monitor, scan,
 * power, channel and zone.
 */
using System;
using mototrbo_lib.XCMP;

namespace TurboVUi
{
    /// <summary>
    /// No fields of its own. ServerConnectVersionMsg below adds the server's three version numbers,
    /// each starting at 0.
    /// </summary>
    public class ServerConnectMsg : IgnoreLoginBaseMessage, AudioOnlyClientModeMessage
    {
    }

    public class ServerConnectVersionMsg : IgnoreLoginBaseMessage, AudioOnlyClientModeMessage
    {
        public int serverMajorVersion = 0;
        public int serverMinorVersion = 0;
        public int serverBuildVersion = 0;        
    }

    public class LoginRequest : IgnoreLoginBaseMessage
    {
        public LICENSE_TYPE license_type;

        public string user = "";
        public string pass = "";

        public string computerUser = "";
        public string computerName = "";

        public string[] ip = new string[0];
        public string MACAddress = "";

        public Int32 clientMajorVersion;
        public Int32 clientMinorVersion;

        public AudioFormatCompression receiveAudioCompression = AudioFormatCompression.MSGSM610;

        public UInt64 patchId = 0;

        /// <summary>
        /// Starts as an unknown-id User from User.CreateUnknownId, and neither constructor touches
        /// it, so it is never null unless set so.
        /// </summary>
        public User lastUserLogin = User.CreateUnknownId();

        public string SHA256Password = "";

        public string dispatchLicenseId = "";

        public LoginRequest() { }

        /// <summary>
        /// The plain password p is not stored: pass is set to "" and only the result of
        /// Shared.SHA256.GetAsciiHash(p) is kept in SHA256Password. For u = "op" and p = "secret",
        /// the message holds user "op", pass "" and the hash of "secret". patchId,
        /// receiveAudioCompression, lastUserLogin and dispatchLicenseId are not parameters, so they
        /// keep their initial values.
        /// </summary>
        public LoginRequest(LICENSE_TYPE license_type, string u, string p, string computerUser, 
            string computerName, string[] ip, 
            string MACAddress, int maj, int min)
        {            
            this.license_type = license_type;
            this.user = u;            
            this.pass = "";
            this.computerUser = computerUser;
            this.computerName = computerName;
            this.ip = ip;
            this.MACAddress = MACAddress;
            this.clientMajorVersion = maj;
            this.clientMinorVersion = min;
            this.SHA256Password = Shared.SHA256.GetAsciiHash(p);
        }
    }

    /// <summary>
    /// clientToClientEnabled starts true, and neither constructor changes it. MobileMappingMode is
    /// overwritten by the full constructor, so its LowAccuracy initial value holds only after
    /// parameterless construction.
    /// </summary>
    public class LoginReply : IgnoreLoginBaseMessage, AudioOnlyClientModeMessage
    {
        public LOGIN_REPLY response;
        public User user;
        public byte trialTimeout;
        public UserAccount account;
        public int serverMajorVersion;
        public int serverMinorVersion;
        public int serverBuildVersion;
        public bool mobileMappingEnabled;
        public bool clientToClientEnabled = true;
        public MobileMappingMode MobileMappingMode = MobileMappingMode.LowAccuracy;

        public LoginReply() { }

        public LoginReply(UserAccount account, LOGIN_REPLY response, User user, byte trialTimeout, int maj, int min, int build,
            RadioConnectionType radioType, bool mobileMappingEnabled, MobileMappingMode mobileMappingMode)
        {
            this.account = account;
            this.response = response;
            this.user = user;
            this.trialTimeout = trialTimeout;
            this.serverMajorVersion = maj;
            this.serverMinorVersion = min;
            this.serverBuildVersion = build;
            this.mobileMappingEnabled = mobileMappingEnabled;
            this.MobileMappingMode = mobileMappingMode;
        }
    }

    public class RadioStateChangeMsg
    {
        public bool connected = false;
        public RadioStateChangeMsg() { }
        public RadioStateChangeMsg(bool connected) { this.connected = connected; }
    }

    public class RadioDisplayMsg
    {
        public DISPLAY_REGION region;
        public string PlainText;
        public bool Inverted;
        public TextAlign FontAlign;
        public bool FontBold;
        public TextSize FontSize;
        /// <summary>
        /// Stamped with the UTC time at construction by both constructors; no argument sets it.
        /// </summary>
        public DateTime timestamp = DateTime.UtcNow;

        public RadioDisplayMsg() { }
        /// <summary>
        /// Casts each byte straight to TextAlign or TextSize with no range check, so align = 9 is
        /// stored as (TextAlign)9 whether or not that enum defines it. The enum overload below
        /// stores its values as given.
        /// </summary>
        [Obsolete("When creating a RadioDisplayMsg, please use the enums instead of bytes for TextAlign and TextSize.")]
        public RadioDisplayMsg(DISPLAY_REGION region, string text, bool inverted, byte align, bool bold, byte size)
        {
            this.region = region;
            this.PlainText = text;
            this.Inverted = inverted;
            this.FontAlign = (TextAlign)align;
            this.FontBold = bold;
            this.FontSize = (TextSize)size;
        }
        public RadioDisplayMsg(DISPLAY_REGION region, string text, bool inverted, TextAlign align, bool bold, TextSize size)
        {
            this.region = region;
            this.PlainText = text;
            this.Inverted = inverted;
            this.FontAlign = align;
            this.FontBold = bold;
            this.FontSize = size;
        }
    }

    public class RequestToSendAudioMsg
    {
        public AUDIO_DIRECTION audioDir;
        public User user;
        public AudioID audioId;

        public RequestToSendAudioMsg() { }
        public RequestToSendAudioMsg(AUDIO_DIRECTION dir, User user, AudioID audioId)
        {
            this.audioDir = dir;
            this.user = user;
            this.audioId = audioId;
        }
    }

    /// <summary>
    /// Mirrors RequestToSendAudioMsg field by field, with the same direction and AudioID types, and
    /// adds success, a sample rate, and toUser in place of user.
    /// </summary>
    public class RequestToSendAudioReplyMsg
    {
        public bool success;
        public ushort sampleRate;

        public AUDIO_DIRECTION audioDir;
        public User toUser;
        public AudioID audioId;

        public RequestToSendAudioReplyMsg() { }
        public RequestToSendAudioReplyMsg(bool success, ushort sampleRate, AUDIO_DIRECTION audioDir, User toUser, AudioID audioId)
        {
            this.success = success;
            this.sampleRate = sampleRate;
            this.audioDir = audioDir;
            this.toUser = toUser;
            this.audioId = audioId;
        }
    }

    /// <summary>
    /// First of the three stream messages. AudioStreamDataMsg and AudioStreamEndMsg each carry an
    /// AudioID of the same type as aid here, and only this message holds the format, the stream
    /// type and both users.
    /// </summary>
    public class AudioStreamBeginMsg : AudioOnlyClientModeMessage
    {
        public AudioID aid;

        public PCMAudioFormat audioFormat;

        public AudioStreamType type;
        public User toUser;
        public User fromUser;

        // only usable with callType == PRIVATE or GROUP.
        public UInt32 radioGroup = 0;
        // only usable with callType == PRIVATE
        public byte crossMuteId = 0;

        public AudioStreamBeginMsg() { }
        public AudioStreamBeginMsg(AudioID aid, PCMAudioFormat format, AudioStreamType type, User toUser, User fromUser, UInt32 radioGroup, byte crossMuteId)
        {
            this.aid = aid;
            this.audioFormat = format;
            this.type = type;
            this.toUser = toUser;
            this.fromUser = fromUser;
            this.radioGroup = radioGroup;
            this.crossMuteId = crossMuteId;
        }
    }

    public class AudioStreamDataMsg : AudioOnlyClientModeMessage
    {
        public AudioID aid;

        public UInt16 idx;
        /// <summary>
        /// The constructor stores the caller's array reference without copying, so writes to that
        /// buffer after construction show up in the message.
        /// </summary>
        public byte[] data;

        public AudioStreamDataMsg() { }
        public AudioStreamDataMsg(AudioID aid, UInt16 idx, byte[] data)
        {
            this.aid = aid;
            this.idx = idx;

            this.data = data;
        }
    }

    /// <summary>
    /// The last message from a tranmitting client to the server.
    /// </summary>
    public class AudioStreamEndMsg : AudioOnlyClientModeMessage
    {
        public AudioID aid;

        public AudioStreamEndMsg() { }
        public AudioStreamEndMsg(AudioID aid)
        {
            this.aid = aid;
        }
    }

    /// <summary>
    /// Has only a parameterless constructor, so every field is filled by direct assignment; Ip and
    /// packetRxTimeList start as empty arrays and timeForRadioKeyUp at 0.
    /// </summary>
    public class CallStatsMsg
    {
        public string computerName = "";
        public string computerUser = "";
        public string loginUser = "";
        public string[] Ip = new string[0];
        public string Mac = "";

        public UInt16 timeForRadioKeyUp = 0;
        public UInt16[] packetRxTimeList = new UInt16[0];

        public CallStatsMsg() { }
    }

    public class PressButtonMsg
    {
        public PUI_ID id;
        public PUI_STATE state;

        public PressButtonMsg() { }
        public PressButtonMsg(PUI_ID id, PUI_STATE state)
        {
            this.id = id;
            this.state = state;
        }
    }

    /// <summary>
    /// Three indicator formats exist: this one sends one id with a byte state, IndicatorsUpdateMsg
    /// sends parallel arrays, and IndicatorsUpdateMsgV2 sends IndicatorUpdateMsgV2 objects, each
    /// with a bool state.
    /// </summary>
    public class IndicatorUpdateMsg
    {
        public INDICATOR_ID ind_id;
        public byte state;

        public IndicatorUpdateMsg() { }
        public IndicatorUpdateMsg(INDICATOR_ID ind_id, byte state)
        {
            this.ind_id = ind_id;
            this.state = state;
        }
    }

    public class IndicatorsUpdateMsg
    {
        /// <summary>
        /// Ids travel as Int16 rather than INDICATOR_ID; after the parameterless constructor, both
        /// arrays are null.
        /// </summary>
        public Int16[] ind_id;
        public byte[] state;

        public IndicatorsUpdateMsg() { }
        public IndicatorsUpdateMsg(INDICATOR_ID[] ind_id, byte[] state)
        {
            // ConvertAll builds a new array of the same length holding each id cast to Int16, so
            // three INDICATOR_ID values become a three-element Int16 array in the same order.
            this.ind_id = Array.ConvertAll(ind_id, value => (Int16)value);
            // Stored as passed, not copied. Nothing checks that its length matches ind_id, so
            // callers must supply one state per id for the two arrays to line up.
            this.state = state;
        }
    }

    public class IndicatorsUpdateMsgV2
    {
        public IndicatorUpdateMsgV2[] Indicators;

        public IndicatorsUpdateMsgV2() { }
        public IndicatorsUpdateMsgV2(IndicatorUpdateMsgV2[] indicators)
        {
            this.Indicators = indicators;
        }
    }

    /// <summary>
    /// Gauge counterpart of IndicatorsUpdateMsgV2, carrying signed Int16 values instead of on/off
    /// states.
    /// </summary>
    public class IndicatorGaugesUpdateMsg
    {
        public IndicatorGaugeUpdateMsg[] IndicatorGauges;

        public IndicatorGaugesUpdateMsg() { }
        public IndicatorGaugesUpdateMsg(IndicatorGaugeUpdateMsg[] indicatorGauges)
        {
            this.IndicatorGauges = indicatorGauges;
        }
    }

    public class IndicatorUpdateMsgV2
    {
        public IndicatorIdType IndicatorId;
        public bool IndicatorState; // true = on, false = off
        public IndicatorUpdateMsgV2() { }
        public IndicatorUpdateMsgV2(IndicatorIdType indicatorId, bool indicatorState) { this.IndicatorId = indicatorId; this.IndicatorState = indicatorState; }
    }

    public class IndicatorGaugeUpdateMsg
    {
        public IndicatorIdType IndicatorId;
        public Int16 IndicatorValue; // between -100 and 100 for analog meters, typically. -127 to 127 for other gauges
        public IndicatorGaugeUpdateMsg() { }
        public IndicatorGaugeUpdateMsg(IndicatorIdType indicatorId, Int16 indicatorValue) { this.IndicatorId = indicatorId; this.IndicatorValue = indicatorValue; }
    }

    public class CallAlertMsg
    {        
        public User user;

        public CallAlertMsg() { }
        public CallAlertMsg(User user)
        {
            this.user = user;
        }
    }

    public class CallAlertReplyMsg
    {
        public bool success;
        /// <summary>
        /// The constructor sets only success, so this stays true unless assigned afterwards.
        /// </summary>
        public bool willReceiveCallAlertStatus = true; // Denotes if a CallAlertStatus(Start/End) message will follow.

        public CallAlertReplyMsg() { }
        public CallAlertReplyMsg(bool success)
        {
            this.success = success;
        }
    }

    public class ExitCallAlertMsg
    {
        public ExitCallAlertMsg() { }
    }

    public class RemoveHistoryEventMsg
    {
        public GWHistoryEvent historyEvent;

        public RemoveHistoryEventMsg() { }
        public RemoveHistoryEventMsg(GWHistoryEvent e)
        {
            historyEvent = e;
        }
    }

    public class CallStatusChangeMsg
    {
        public CALL_DIRECTION dir;

        public User toUser;        
        public UInt32 group;
        public User fromUser;

        public byte priority;
        public ushort chan;
        public ushort zone;

        /// <summary>
        /// Taken from DateTime.UtcNow at construction; the constructor sets every other field from
        /// its arguments.
        /// </summary>
        public DateTime timestamp = DateTime.UtcNow;

        public CallStatusChangeMsg() { }
        public CallStatusChangeMsg(CALL_DIRECTION dir, User toUser, UInt32 group,
            User fromUser, byte priority, ushort chan, ushort zone)
        {
            this.dir = dir;
            this.toUser = toUser;
            this.group = group;
            this.fromUser = fromUser;
            this.priority = priority;
            this.chan = chan;
            this.zone = zone;
        }
    }

    public class ReceiveTextMsg
    {
        public User user;

        public string text;

        /// <summary>
        /// Unlike the timestamp fields elsewhere, dateTime is not filled automatically, so the
        /// parameterless constructor leaves it at DateTime's default.
        /// </summary>
        public DateTime dateTime;

        public ReceiveTextMsg() { }

        public ReceiveTextMsg(User user, string text, DateTime dateTime)
        {
            this.user = user;
            this.text = text;
            this.dateTime = dateTime;
        }
    }

    public class AckTextMsg
    {
        public bool success;
        public User user;
        public ushort tmsid;

        public AckTextMsg() { }
        /// <summary>
        /// The argument order is user, tmsid, success, which differs from the field order, so
        /// positional calls must follow the parameters, not the fields.
        /// </summary>
        public AckTextMsg(User user, ushort tmsid, bool success)
        {
            this.user = user;
            this.tmsid = tmsid;
            this.success = success;
        }
    }

    public class SendTextMsg
    {
        public User toUser;
        public string text;
        public TimeSpan delayBeforeSending;

        /// <summary>
        /// Chains to the two-argument constructor with a null recipient and empty text. No
        /// constructor sets delayBeforeSending, so it stays TimeSpan.Zero unless assigned.
        /// </summary>
        public SendTextMsg() : this(null, "") { }
        public SendTextMsg(User toUser, string text)
        {
            this.toUser = toUser;
            this.text = text;
        }
    }

    public class OnSendTextMsg
    {
        public User fromUser;
        public User toUser;
        public string text;
        /// <summary>
        /// Holds the same ushort tmsid that AckTextMsg carries, alongside both users, the text and
        /// a caller-supplied dateTime.
        /// </summary>
        public ushort tmsid;
        public DateTime dateTime;

        public OnSendTextMsg() { }
        public OnSendTextMsg(User fromUser, User toUser, string text, ushort tmsid, DateTime dateTime)
        {
            this.fromUser = fromUser;
            this.toUser = toUser;
            this.text = text;
            this.tmsid = tmsid;
            this.dateTime = dateTime;
        }
    }

    // Custom structure for serialization reasons.    
    public class UserAvailabilityStruct
    {
        /// <summary>
        /// The initial values give an unavailable entry with an unknown-id user, lastUpdated at
        /// DateTime.MinValue and position 0, 0.
        /// </summary>
        public USER_AVAILABILITY_STATUS status = USER_AVAILABILITY_STATUS.UNAVAILABLE;
        public DateTime lastUpdated = DateTime.MinValue;        
        public User user = User.CreateUnknownId();
        public float latitude = 0;
        public float longitude = 0;

        public UserAvailabilityStruct() { }
        /// <summary>
        /// Re-assigns status and lastUpdated to the values the initializers already set, then
        /// replaces the user; latitude and longitude stay 0.
        /// </summary>
        public UserAvailabilityStruct(User user)
        {
            this.status = USER_AVAILABILITY_STATUS.UNAVAILABLE;
            this.lastUpdated = DateTime.MinValue;
            this.user = user;
        }
    }

    public class UserAvailabilityStructV2 : UserAvailabilityStruct
    {
        /// <summary>
        /// Neither V2 constructor assigns speed, so it keeps its initial -1 until set directly.
        /// </summary>
        public float speed = -1;

        public UserAvailabilityStructV2() { }
        /// <summary>
        /// The base parameterless constructor runs first and creates an unknown-id user, which this
        /// body then replaces with the argument.
        /// </summary>
        public UserAvailabilityStructV2(User user)
        {
            this.status = USER_AVAILABILITY_STATUS.UNAVAILABLE;
            this.lastUpdated = DateTime.MinValue;
            this.user = user;
        }
    }
    public class UserStatusChangeMsg
    {
        public UserAvailabilityStruct[] status;
        public bool isDataCurrent = false;
        public UserStatusChangeMsg() { }
        public UserStatusChangeMsg(UserAvailabilityStruct status, bool isDataCurrent)
        {
            // A single entry is wrapped in a one-element array, so receivers read status as an
            // array whichever constructor built it; UserStatusChangeMsgV2 does the same. The
            // parameterless constructor leaves status null.
            this.status = new UserAvailabilityStruct[] { status };
            this.isDataCurrent = isDataCurrent;
        }
        public UserStatusChangeMsg(UserAvailabilityStruct[] status, bool isDataCurrent)
        {
            this.status = status;
            this.isDataCurrent = isDataCurrent;
        }
    }

    public class UserStatusChangeMsgV2
    {
        public UserAvailabilityStructV2[] status;
        public bool isDataCurrent = false;
        public UserStatusChangeMsgV2() { }
        public UserStatusChangeMsgV2(UserAvailabilityStructV2 status, bool isDataCurrent)
        {
            this.status = new UserAvailabilityStructV2[] { status };
            this.isDataCurrent = isDataCurrent;
        }
        public UserStatusChangeMsgV2(UserAvailabilityStructV2[] status, bool isDataCurrent)
        {
            this.status = status;
            this.isDataCurrent = isDataCurrent;
        }
    }

    // custom struct to hold the GPS information in the RadioID - mobiles combined msg
    public class UpdateMobileGpsInfoMsg
    {
        /// <summary>
        /// Status has no initializer, so it starts at MobileGpsStatus's zero value, whereas
        /// MobileGpsInfo below sets NoInformationAvailable explicitly.
        /// </summary>
        public MobileGpsStatus Status;
        public float Lat = 0;
        public float Lon = 0;
        public float Speed = 0;
    }
    // custom struct to hold the GPS information in the RadioID - mobiles combined msg
    public class MobileGpsInfo
    {
        /// <summary>
        /// Nothing here sets reserved1 or reserved2, so both stay 0.
        /// </summary>
        public int reserved1;
        public int reserved2;
        public MobileGpsStatus Status = MobileGpsStatus.NoInformationAvailable;        
        public float Lat = 0;
        public float Lon = 0;
        public float Speed = 0;
    }
    public class PCUserExAvailableMsg
    {
        public PCUserEx[] users;
        public bool isCurrent = false;
        /// <summary>
        /// Neither constructor fills gpsInfo, so it stays empty unless assigned after construction;
        /// users, by contrast, is null after the parameterless constructor.
        /// </summary>
        public MobileGpsInfo[] gpsInfo = new MobileGpsInfo[0];
        public PCUserExAvailableMsg() { }
        public PCUserExAvailableMsg(PCUserEx user, bool isCurrent)
        {
            this.users = new PCUserEx[] { user };
            this.isCurrent = isCurrent;
        }
        public PCUserExAvailableMsg(PCUserEx[] users, bool isCurrent)
        {
            this.users = users;
            this.isCurrent = isCurrent;
        }
    }

    public class PCUserExUnavailableMsg
    {
        public User[] users;
        public PCUserExUnavailableMsg() { }
        /// <summary>
        /// Like the other single-item constructors, this wraps the user in a one-element array.
        /// </summary>
        public PCUserExUnavailableMsg(User user)
        {
            this.users = new User[] { user };
        }
        public PCUserExUnavailableMsg(User[] users)
        {
            this.users = users;
        }
    }

    /// <summary>
    /// Both passwords are plain strings stored as given, whereas LoginRequest keeps only a hash of
    /// its password.
    /// </summary>
    public class ChangePasswordMsg
    {
        public string oldpass;
        public string newpass;

        public ChangePasswordMsg() { }
        public ChangePasswordMsg(string oldpass, string newpass)
        {
            this.oldpass = oldpass;
            this.newpass = newpass;
        }
    }

    public class ServerReplyMsg
    {
        public SERVER_REPLY reply;

        public ServerReplyMsg() { }
        public ServerReplyMsg(SERVER_REPLY reply)
        {
            this.reply = reply;
        }
    }

    /// <summary>
    /// Carries AdminBaseMessage, as do the config and disconnect messages below.
    /// </summary>
    public class GetServerSettingsMsg : AdminBaseMessage
    {
        public SERVER_SETTINGS settings;
        
        public GetServerSettingsMsg() { }
        public GetServerSettingsMsg(SERVER_SETTINGS settings)
        {
            this.settings = settings;
        }
    }

    public class ConfigUserAccountsMsg : AdminBaseMessage
    {
        /// <summary>
        /// Null after the parameterless constructor, unlike GatewaySettingsMsg.accounts, which
        /// starts as an empty array.
        /// </summary>
        public UserAccount[] accounts;

        public ConfigUserAccountsMsg() { }
        public ConfigUserAccountsMsg(UserAccount[] accounts)
        {
            this.accounts = accounts;
        }
    }

    public class ConfigGeneralSettingsMsg : AdminBaseMessage
    {
        /// <summary>
        /// Wraps the GeneralSettings class, which holds Name, NetworkInfo, the two CAI bytes and
        /// the ARS and TMS ports.
        /// </summary>
        public GeneralSettings settings;

        public ConfigGeneralSettingsMsg() { }
        public ConfigGeneralSettingsMsg(GeneralSettings settings)
        {
            this.settings = settings;
        }
    }

    public class DisconnectClientMsg : AdminBaseMessage
    {
        public User user;

        public DisconnectClientMsg() { }
        public DisconnectClientMsg(User user)
        {
            this.user = user;
        }
    }


    /// <summary>
    /// Bundles the monitor, scan, power and emergency states that MonitorStateMsg, ScanStateMsg,
    /// PwrStateMsg and EmergencyStateMsg each carry singly. It has only a parameterless
    /// constructor, and pwrLevel starts at XCMP_PWR_LEVEL's zero value.
    /// </summary>
    public class UpdateRadioStateMsg
    {
        public bool monitorState = false;
        public bool scanState = false;
        public XCMP_PWR_LEVEL pwrLevel;
        public bool emergencyState = false;


        public UpdateRadioStateMsg() { }
    }

    /// <summary>
    /// Carries a User, whereas EmergencyStateMsg below carries only an enabled flag.
    /// </summary>
    public class EmergencyReceiveMsg
    {
        public User user;

        public EmergencyReceiveMsg() { }
        public EmergencyReceiveMsg(User user)
        {
            this.user = user;
        }
    }    

    public class EmergencyStateMsg
    {
        public bool enabled;

        public EmergencyStateMsg() { }
        public EmergencyStateMsg(bool enabled)
        {
            this.enabled = enabled;
        }
    }

    public class SendEmergencyMsg
    {
        /// <summary>
        /// The revert and return zone and channel all start at 0 and can be set only by direct
        /// assignment, as the class has only a parameterless constructor.
        /// </summary>
        public UInt16 RevertZone = 0;
        public UInt16 RevertChan = 0;
        public int EmergencyTimeMs = 5000; //Time to transmit the emergency call
        public UInt16 ReturnZone = 0;
        public UInt16 ReturnChan = 0;
        public SendEmergencyMsg() { }
    }
    public class ScanStateMsg
    {
        public bool enabled;

        public ScanStateMsg() { }
        public ScanStateMsg(bool enabled)
        {
            this.enabled = enabled;
        }
    }    

    public class MonitorStateMsg
    {
        public bool enabled;

        public MonitorStateMsg() { }
        public MonitorStateMsg(bool enabled)
        {
            this.enabled = enabled;
        }
    }

    public class PwrStateMsg
    {
        public XCMP_PWR_LEVEL level;

        public PwrStateMsg() { }
        public PwrStateMsg(XCMP_PWR_LEVEL level)
        {
            this.level = level;
        }
    }

    public class ChannelZoneStateMsg
    {
        public ushort chan;
        public ushort zone;

        public ChannelZoneStateMsg() { }
        /// <summary>
        /// Takes chan before zone, matching the field order and the chan, zone order in
        /// CallStatusChangeMsg.
        /// </summary>
        public ChannelZoneStateMsg(ushort chan, ushort zone) 
        {
            this.chan = chan;
            this.zone = zone;
        }
    }

    /// <summary>
    /// No fields; the type alone is the content.
    /// </summary>
    public class RestartRadioMsg { public RestartRadioMsg() { } }

}
