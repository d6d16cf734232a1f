/*
 * Holds the gateway's configuration as public fields with defaults. ServerSettings passes the file
 * name ServerSettings.cfg to its FileSettingsSerializer base, whose LoadSettings and SaveSettings
 * read and write these fields, and the restorer attributes tell that serializer how to rebuild
 * enums, arrays and lists. GlobalServerSettings exposes one shared ProxySettings, created in its
 * static constructor. ProxySettings sends saves through an IP check that reloads from disk instead
 * of writing the factory default address over a configured one. The smaller classes group the
 * settings for each radio type, repeater slot, RTP output and emergency IO handling, and are
 * nested as fields of ServerSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomSerializer;
using FileLogLib;
using Calviria.Services.RadioControl;
using Calviria.Repeater;
using System.Windows.Forms;
using PriroDex;
using TurboVUi.Radio_Adapters.MotoTrbo;
using TurboVUi.Radio_Adapters.Kenwood;
using TurboVUi.Radio_Adapters.Calviria.Repeater;
using TurboVUi.Radio_Adapters.Calviria.Mobile;
using TurboVUi.Radio_Adapters.Calviria;

namespace TurboVUi
{
    /// <summary>
    /// The restorer attributes are repeated on the derived ProxySettings, which is the type
    /// actually instantiated.
    /// </summary>
    [EnumTextRestorer(typeof(EMERGENCY_PUI), "Emergency PUI")]
    [EnumTextRestorer(typeof(MobileMappingMode), "Mobile Map Mode")]
    [EnumTextRestorer(typeof(IOActiveState), "Active State")]
    [ArrayOrListRestorer("PatchConnections", typeof(string))]
    public class ServerSettings : FileSettingsSerializer
    {
        public int ServerPort = 48222;
        public bool EnableWatchdog = true;
        public RTPServerFileSettings RTPSettings = new RTPServerFileSettings();
        public string UserPassword = "user";
        public string InputAudioDevice = "";
        public string OutputAudioDevice = "";
        /// <summary>
        /// The NetworkInfo default address below is the same value that ProxySettings checks for
        /// before saving.
        /// </summary>
        public int TransmitTimeout = 180; //seconds
        public string AudioLogPath = "C:/audiolog";
        public int RadioId = 40896;
        public string GatewayName = "Default Gateway";
        public bool ShouldSetNetwork = true;
        public string NetworkAdapter = "";
        public NetworkInfo NetworkInfo = new NetworkInfo(false, "10.15.1.101", "255.0.0.0",
            "",
            ""); //defaults
        public int CAINetwork = 12;
        public int CAIGroupNetwork = 225; //destination
        public int ARSPort = 4005;
        public int TMSPort = 4007;
        public int NordafenSpritePort = 4010;
        public int AudioLogSaveFileHours = 24; //Amount of hours to keep files in the Debug Audio archive [def=24]
        public int AudioLogCleanupPeriodMins = 20;
        public string WatchdogCommPort = "com2";
        public string TransferFilePath = @"C:/uploads";
        public bool TxBugFix = true;
        public EMERGENCY_PUI EmergencyPUI = EMERGENCY_PUI.RADIO_PROG_4;
        public bool RecordMonitor = true;
        public int RefreshRadioStateInterval = 10;
        public int ButtonShortPress = 100;
        public int ButtonLongPress = 1100;
        public int ButtonMaxHoldDuration = 2000;
        public float AudioTxLevel = 1;
        public float AudioRxLevel = 1;
        public long DateTimeOffset = 0;
        public int TimeZoneOffset = 0;
        public bool EnableNTP = true;
        public string NTPHost = "pool.ntp.org";
        public bool GPSUseDemoData = false;
        public bool TelemetryUseDemoData = false;
        public bool GPSEnabled = false;
        public GPS_MODE GPSMode = GPS_MODE.GPS_MODE_POLL_ALL;
        public int GPSRadioAvailabilityThresholdMins = 10;
        public int GPSMinimumPollRateSecs = 60;
        public List<uint> GPSPollList = new List<uint>();
        public List<uint> GPSPriorityPollList = new List<uint>();
        public int ARSRefreshRate = 1;
        public bool IsDemoGateway = false;

        public WatchdogInterfaceSettings WatchdogInterface = new WatchdogInterfaceSettings();
        public KenwoodRadioSettings KenwoodRadio = new KenwoodRadioSettings();
        public GenericRadioSettings GenericRadio = new GenericRadioSettings();
        public CalviriaRepeaterSettings CalviriaRepeater = new CalviriaRepeaterSettings();
        public CalviriaMobileSettings CalviriaMobile = new CalviriaMobileSettings();
        public SetIOOnEmergencySettings SetIOOnEmergency = new SetIOOnEmergencySettings();
        public Analog4WireSettings Analog4Wire = new Analog4WireSettings();
        public string[] PatchConnections = new string[0];
        public MultiSpeakSettings MultiSpeak = new MultiSpeakSettings();
        public MobileMappingMode MobileMappingMode = MobileMappingMode.MotoTRBO;
        public Zone[] Zones = new Zone[] {
                new Zone(0, "Zone 1",true, new Channel[] {
                    new Channel(0,"Channel 1",true,CHANNEL_TYPE.CT_DIGITAL)
                })
            };


        [IterableRestorer(typeof(UserAccount))]
        public List<UserAccount> userAccounts = new List<UserAccount>();
        [IterableRestorer(typeof(RadioAlias))]
        public List<RadioAlias> radioAliases = new List<RadioAlias>();

        /// <summary>
        /// Field initializers run first, and this body then overrides or adds the defaults that
        /// need runtime lookups.
        /// </summary>
        public ServerSettings()
            : base("ServerSettings.cfg")
        {
            InputAudioDevice = WaveDeviceLookup.MicrosoftSoundMapper;
            OutputAudioDevice = WaveDeviceLookup.MicrosoftSoundMapper;
            // Picks the first adapter whose lowercase name does not contain "mototrbo". If every
            // adapter matches, or none exist, NetworkAdapter stays empty.
            string[] names = NetworkManagement.GetAllNetworkAdapterNames();
            foreach (string adapter in names)
            {
                if (!adapter.ToLower().Contains("mototrbo"))
                {
                    NetworkAdapter = adapter;
                    break;
                }
            }
            // A group alias with id 0 named "Default" is added to every new instance.
            RadioAlias defaultGroup = new RadioAlias();
            defaultGroup.mototrboId = 0;
            defaultGroup.isGroup = true;
            defaultGroup.name = "Default";
            radioAliases.Add(defaultGroup);
        }
    }

    [EnumTextRestorer(typeof(EMERGENCY_PUI), "Emergency PUI")]
    [EnumTextRestorer(typeof(MobileMappingMode), "Mobile Map Mode")]
    [EnumTextRestorer(typeof(IOActiveState), "Active State")]
    [ArrayOrListRestorer("PatchConnections", typeof(string))]
    public class ProxySettings : ServerSettings
    {
        /// <summary>
        /// Declared with new, so a call through a ServerSettings reference still reaches the base
        /// overload rather than this one.
        /// </summary>
        public new void SaveSettings(System.IO.Stream stream)
        {
            throw new Exception("Cant use this overload");
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so the IP check below applies only when
        /// the object is referenced as ProxySettings.
        /// </summary>
        public new void SaveSettings()
        {
            SaveSettings(true);
        }

        public void SaveSettings(bool checkForIPChange)
        {
            // Reads the live adapter settings for the adapter named in the shared global instance,
            // not necessarily this object's own field.
            NetworkInfo nwi = NetworkManagement.GetNetworkSettings(GlobalServerSettings.ServerSettings.NetworkAdapter);
            NetworkInfo settingsInfo = this.NetworkInfo;
            // A save is refused when the machine has a non-default address but these settings
            // still hold the factory default, which suggests the file was never loaded. In that
            // case the settings are reloaded from disk. Passing false skips the check.
            if (checkForIPChange && nwi.IpAddress != "10.15.1.101" && settingsInfo.IpAddress == "10.15.1.101")
            {
                FileLog.Error("Prevented saving settings because detected default IP of 10.15.1.101");
                FileLog.Error("Reloading settings");
                LoadSettings();
            }
            else
            {

                FileLog.Debug("Saving settings");
                base.SaveSettings();
            }
            // The log is flushed on both paths, so the refusal messages reach the file right away.
            FileLog.FlushAllFiles();
        }
    }

    public class GlobalServerSettings
    {
        /// <summary>
        /// Created once, on first access to this class. The private setter means the instance can
        /// only be replaced here.
        /// </summary>
        public static ProxySettings ServerSettings { get; private set; }

        static GlobalServerSettings()
        {
            ServerSettings = new ProxySettings();
        }
    }

    public class RTPServerFileSettings
    {
        public bool RTPEnabled = false;
        public RTPDesintationFileSettings[] Desintations = new RTPDesintationFileSettings[0];


    }

    /// <summary>
    /// The parameterless constructor passes an empty address and CT_16HI through the two-argument
    /// constructor, which overwrites the field initializers with the same values.
    /// </summary>
    public class RTPDesintationFileSettings
    {
        public RTPDesintationFileSettings()
            : this("", RTPEncodingType.CT_16HI)
        {
        }

        public string ipAndPort = "";
        public RTPEncodingType encoding = RTPEncodingType.CT_16HI;

        public RTPDesintationFileSettings(string ipAndPort, RTPEncodingType encoding)
        {
            this.ipAndPort = ipAndPort;
            this.encoding = encoding;
        }
    }

    public class MultiSpeakSettings
    {
        public bool Enabled = false;
        public string Url = "";
        public string UserID = "";
        public string Password = "";
    }

    public class WatchdogInterfaceSettings
    {
        public float IO2Reset = 60.0f;
    }

    public class CalviriaMobileSettings
    {
        public uint MobileRadioId = 1;
        public byte CaiNetworkId = 10;
        public byte CaiGroupId = 225;

        public uint GPSTriggerTravelDistanceMeters = 50;

        //Server ports are defined on client, no use in having settings on server side
        //Do not make any local network OR port changes, will not have any effect
        //Client must restart if server settings changed
        public int RCPPort = 3005;
        public int TMSPort = 5016;
        public int RRSPort = 3002;
        public int TelemetryPort = 3006;
        public int GPSPort = 3003;
    }

    public class CalviriaRepeaterSettings
    {
        public CalviriaRepeaterSlotType SlotType = CalviriaRepeaterSlotType.SLOT_DIGITAL2;
        public string SecondaryGatewayIp = "0.0.0.0";
        public string RepeaterIp = "0.0.0.0";
        /// <summary>
        /// The value is a number of minutes, as the name suggests, and has a fractional part.
        /// </summary>
        public double RadioRegistrationMin = 30.0;
        public uint DefaultCallId = 1;
        public global::Calviria.Services.RadioControl.CallType DefaultCallType = global::Calviria.Services.RadioControl.CallType.PRIVATE;
        public uint GPSTriggerTravelDistanceMeters = 50;

        public CalviriaRepeaterNetworkSettings NetworkSettings = new CalviriaRepeaterNetworkSettings();
    }

    public class CalviriaRepeaterNetworkSettings
    {
        public byte RepeaterCaiNetworkId = 10;
        public uint RepeaterID = 1;
        /// <summary>
        /// Chooses which digital slot's SlotID GetSlotId returns.
        /// </summary>
        public FileRepeaterSlot SlotTarget = FileRepeaterSlot.Slot1;

        public RepeaterSignalType SignalType = RepeaterSignalType.Digital;

        public RepeaterSlotConfig DigitalSlot1 = new RepeaterSlotConfig();
        public RepeaterSlotConfig DigitalSlot2 = new RepeaterSlotConfig();
        public ushort AnalogCallControlPort = 30015;
        public ushort AnalogVoicePort = 30016;

        /// <summary>
        /// Gives each digital slot its own port set. Slot 1 uses odd numbers and slot 2 uses even
        /// numbers, except for VoicePort.
        /// </summary>
        public CalviriaRepeaterNetworkSettings()
        {
            DigitalSlot1.SlotID = 1;
            DigitalSlot1.RRSPort = 40001;
            DigitalSlot1.GPSPort = 40003;
            DigitalSlot1.TelemetryPort = 40005;
            DigitalSlot1.TMSPort = 40007;
            DigitalSlot1.CallControlPort = 40009;
            DigitalSlot1.VoicePort = 40012;

            DigitalSlot2.SlotID = 2;
            DigitalSlot2.RRSPort = 40002;
            DigitalSlot2.GPSPort = 40004;
            DigitalSlot2.TelemetryPort = 40006;
            DigitalSlot2.TMSPort = 40008;
            DigitalSlot2.CallControlPort = 40010;
            // Both slots default to the same VoicePort, 40012.
            DigitalSlot2.VoicePort = 40012;
        }
        /// <summary>
        /// Slot1 returns slot 1's id. Any other FileRepeaterSlot value falls through to slot 2's
        /// id.
        /// </summary>
        public byte GetSlotId()
        {
            if (SlotTarget == FileRepeaterSlot.Slot1)
                return DigitalSlot1.SlotID;
            else return DigitalSlot2.SlotID;
        }
    }
    public class RepeaterSlotConfig
    {
        public byte SlotID;
        public ushort RRSPort;
        public ushort GPSPort;
        public ushort TelemetryPort;
        public ushort TMSPort;
        public ushort CallControlPort;
        public ushort VoicePort;
    }
    public class SetIOOnEmergencySettings
    {
        public bool Enabled = false;
        public int IOToggleTime = 500;
        public int HoldTime = 60000;
        public bool ResetAfterHold = true;
    }

    /// <summary>
    /// The serializer attributes for the Calviria and generic-radio enums are placed on this base
    /// class, so the derived radio settings classes that use it inherit them.
    /// </summary>
    [EnumTextRestorer(typeof(Calviria.Services.RadioControl.CallType), "Default Call Type")]
    [EnumTextRestorer(typeof(RepeaterSignalType), "Signal Type")]
    [EnumTextRestorer(typeof(GenericConnectionTypeId), "Generic Connection Type")]
    public class IGenericRadioConfigObject
    {
        /// <summary>
        /// Starts empty rather than null, so code iterating the zones of any derived radio settings
        /// sees no entries until some are loaded.
        /// </summary>
        public GenericZone[] Zones = new GenericZone[0];
    }

    public class KenwoodRadioSettings : IGenericRadioConfigObject
    {
        public int OwnAnalogFleet = 100;
        public int OwnAnalogId = 1001;
        public int OwnDigitalId = 1;
        public int FleetsyncResetTimer = 10; //seconds
        public int NxdnResetTimer = 10; //seconds

        /// <summary>
        /// Status codes for online, offline and horn alert are configured separately for digital
        /// and analog channels.
        /// </summary>
        public int DigitalOnlineStatus = 10;
        public int DigitalOfflineStatus = 11;
        public int AnalogOnlineStatus = 10;
        public int AnalogOfflineStatus = 11;
        public int DigitalHornAlertStatus = 70;

        public bool UseCallAckOnConventional = false;
        public bool UseCallAckOnTrunking = false;
    }

    public class Analog4WireSettings
    {
        [FuzzyTextRestorer("1",true)]
        public IOActiveState TxActiveState = IOActiveState.OPEN;
        [FuzzyTextRestorer("1", true)]
        public IOActiveState RxActiveState = IOActiveState.OPEN;
        public bool EnableVOX = false;
        public float VOXThresholdDb = -20;
        public bool TransmitInterrupt = false;
    }

    public class GenericRadioSettings
    {
        public GenericConnectionTypeId GenericConnectionType = GenericConnectionTypeId.Serial;
    }
}
