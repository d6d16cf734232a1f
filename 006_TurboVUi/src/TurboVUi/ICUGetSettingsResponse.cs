/*
 * Holds the settings payloads exchanged with the ICU: ICUGetSettingsResponse carries a full
 * configuration, ICUSetSettings carries a configuration to apply, and ICUSetSettingsResponse
 * returns just the protocol id, protocol version and an ICU_ERROR. The other classes are value
 * holders nested inside those payloads: RTP settings and destinations, user accounts, generic
 * zones and channels, and radio aliases, plus GeneralSettings, a six-field subset of the response.
 * Some response fields are tagged with an ImportSettingGroup (General, UserAccounts,
 * ZonesChannels, RadioAliases or Ignore), and the rest carry no tag. On the response every array
 * and list starts empty, while several ICUSetSettings fields start null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;


namespace TurboVUi
{
    public class ICUGetSettingsResponse
    {
        /* The ordering of the member variables in this class is very important and cannot be changed as this class is serialized
         * before it is sent to the client. Any change will break this. 
         */
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public ushort CTIProtocolId;
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public byte CTIProtocolVersion;
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public UInt16 RandomId;
        /// <summary>
        /// Untagged, as are CAINetwork through error below, while the Name and NetworkInfo fields
        /// between them are tagged General; tags and field order are independent of each other.
        /// </summary>
        public UInt32 RadioId;
        [ImportSettingGroup(ImportSettingGroup.General)]
        public String Name = "";
        [ImportSettingGroup(ImportSettingGroup.General)]
        public NetworkInfo NetworkInfo = new NetworkInfo();
        public Byte CAINetwork;
        public Byte CAIGroupNetwork;
        public UInt16 ARSPort;
        public UInt16 TMSPort;
        public ICU_ERROR error;
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public DateTime time;
        [ImportSettingGroup(ImportSettingGroup.General)]
        public String NTPServer = "";
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public String SoftwareVersion = "";
        [ImportSettingGroup(ImportSettingGroup.UserAccounts)]
        public String UserPassword = "";
        [ImportSettingGroup(ImportSettingGroup.ZonesChannels)]
        public Zone[] Zones = new Zone[0];
        public Boolean GPSEnabled = false;
        public GPS_MODE GPSMode = GPS_MODE.AUTO;
        public List<uint> GPSPollList = new List<uint>();
        public Boolean Analog4WireMode = false;
        public UInt16 Analog4WireTOT = 60;
        public Byte ARSRefreshRate = 1;
        public UInt16 GPSMinPollRate = 10;
        /* End ordering important */
        [ImportSettingGroup(ImportSettingGroup.General)]
        public UInt16 ServerPort = 48222;
        /// <summary>
        /// RadioType, LicenseKey and CanConfigRadioAliases are tagged Ignore here, yet all three
        /// also appear in ICUSetSettings, so an Ignore tag does not mean a field is absent from the
        /// set payload.
        /// </summary>
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public RadioConnectionType RadioType = RadioConnectionType.None;
        public Int32 OwnAnalogFleet = 100;
        public Int32 OwnAnalogId = 1001;
        public Int32 OwnDigitalId = 1;
        
        public Int32 FleetsyncResetTimer = 10;
        public Int32 NxdnResetTimer = 10;
        public Int32 DigitalOnlineStatus = 10;
        public Int32 DigitalOfflineStatus = 11;
        public Int32 AnalogOnlineStatus = 10;
        public Int32 AnalogOfflineStatus = 11;
        public Int32 DigitalHornAlertStatus = 70;
        [ImportSettingGroup(ImportSettingGroup.ZonesChannels)]
        public GenericZone[] NexedgeZones = new GenericZone[0];
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public String LicenseKey = "";
        [ImportSettingGroup(ImportSettingGroup.UserAccounts)]
        public ICUUserAccount[] Accounts = new ICUUserAccount[0];
        public IOActiveState TxActiveState = IOActiveState.Low;
        public IOActiveState RxActiveState = IOActiveState.Low;
        /// <summary>
        /// hasSoloLicensesParam and SoloLicenses are both Ignore-tagged and have no counterpart in
        /// ICUSetSettings; SoloLicenses stays 0 unless assigned.
        /// </summary>
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public Boolean hasSoloLicensesParam = false;
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public Int32 SoloLicenses = 0;
        public UInt32 Reserved = 0;
        /// <summary>
        /// The Calviria block holds the same fields as in ICUSetSettings but not in the same order.
        /// Here CalviriaRepeaterGwSlotType follows CalviriaRepeaterSlot, and DefaultCallId precedes
        /// DefaultCallType. ICUSetSettings places the slot type right after CalviriaRepeaterId and
        /// puts the call type before the call id.
        /// </summary>
        public UInt32 CalviriaRepeaterGpsReportDistanceMeters = 100;
        public UInt32 CalviriaRepeaterId = 1;
        public String CalviriaRepeaterIpAddress = "";
        public String CalviriaRepeaterSecondGwIpAddress = "";
        public RepeaterSlot CalviriaRepeaterSlot = RepeaterSlot.Slot1;
        public CalviriaRepeaterSlotType CalviriaRepeaterGwSlotType = CalviriaRepeaterSlotType.SingleSlot;
        public CalviriaRepeaterType CalviriaRepeaterType = TurboVUi.CalviriaRepeaterType.Digital;
        public Byte CalviriaRepeaterCaiNetworkId = 10;
        public UInt32 CalviriaRepeaterDefaultCallId = 10;
        public CalviriaCallType CalviriaRepeaterDefaultCallType = CalviriaCallType.Group;
        public UInt32 CalviriaMobileId = 1;
        public Byte CalviriaMobileCaiNetworkId = 10;
        public Byte CalviriaMobileCaiGroupId = 225;
        /// <summary>
        /// Each response gets its own RTPSettings, whose Desintations array starts empty and
        /// RTPEnabled false.
        /// </summary>
        public RTPSettings RTPSettings = new RTPSettings();
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public Boolean CanConfigRadioAliases = false;
        [ImportSettingGroup(ImportSettingGroup.RadioAliases)]
        public ICURadioAlias[] RadioAliases = new ICURadioAlias[0];
        /// <summary>
        /// HasMultiSpeakOption is Ignore-tagged and exists only on the response; ICUSetSettings
        /// carries just the enabled flag, URL and credentials that follow.
        /// </summary>
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public Boolean HasMultiSpeakOption = false;
        public Boolean MultiSpeakEnabled = false;
        public String MultiSpeakUrl = "";
        public String MultiSpeakUserId = "";
        public String MultiSpeakPass = "";
        // BasicRxTx transmit interrupt (sends PTT from server to iris to interrupt tx using different Id)
        public Boolean BasicRxTx_TransmitInterrupt = false;
        // Serial number for the Gateway.
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public string GatewaySerialNumber = "";
        /// <summary>
        /// HasRTPOption and HasPermPatchFeature, like GatewaySerialNumber above, exist only on the
        /// response; RTPSettings and PermPatchConnections themselves are carried by both classes.
        /// </summary>
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public Boolean HasRTPOption = false;
        [ImportSettingGroup(ImportSettingGroup.Ignore)]
        public Boolean HasPermPatchFeature = false;

        public string[] PermPatchConnections = new string[] { };

        /// <summary>
        /// mobileMappingOptionAvailable and mobileMappingLicensed exist only on the response;
        /// ICUSetSettings carries just MobileMappingMode.
        /// </summary>
        public bool mobileMappingOptionAvailable = false;

        public bool mobileMappingLicensed = false;

        public MobileMappingMode MobileMappingMode = MobileMappingMode.LowAccuracy;
    }

    /// <summary>
    /// Element type of RadioAliases on both the response and ICUSetSettings. Every field has an
    /// initial value, so a default-built alias has RadioId 0, Type Private and empty strings.
    /// </summary>
    public class ICURadioAlias
    {
        public UInt32 RadioId = 0;
        public ICURadioAliasType Type = ICURadioAliasType.Private;
        public string Alias = "";
        // This one is something that we haven't been aware of, before doing rev upgrade 0x59 for TurboV,
        // I found that there is one extra-String field in the byte stream from Iris,
        // though, we don't actually added anything, just make sure this is from Iris and no problem in the future
        public string Reserved = "";
    }
    /// <summary>
    /// Unlike the response, the fields from LoginPassword through time have no initializer. As a
    /// result Name, the passwords, DestMac, NTPServer, NetworkInfo and Zones start null, and time
    /// starts at DateTime's default. This class adds LoginPassword, DestMac and AdminPassword,
    /// which the response lacks. It opens with CTIProtocolId, CTIProtocolVersion and LoginPassword,
    /// where the response continues with RandomId and RadioId.
    /// </summary>
    public class ICUSetSettings
    {
        /* The ordering of the member variables in this class is very important and cannot be changed as this class is serialized
         * before it is sent to the client. Any change will break this. 
         */
        public UInt16 CTIProtocolId;
        public Byte CTIProtocolVersion;
        public String LoginPassword;
        public String DestMac;
        public String Name;
        public String AdminPassword;
        public String UserPassword;
        public NetworkInfo NetworkInfo;
        public String NTPServer;
        public UInt32 RadioId;
        public Byte CAINetwork;
        public Byte CAIGroupNetwork;
        public UInt16 ARSPort;
        public UInt16 TMSPort;
        public Zone[] Zones;
        public DateTime time;
        public Boolean GPSEnabled = false;
        public GPS_MODE GPSMode = GPS_MODE.AUTO;
        public List<uint> GPSPollList = new List<uint>();
        public Boolean Analog4WireMode = false;
        public UInt16 Analog4WireTOT = 60;
        public Byte ARSRefreshRate = 1;
        public UInt16 GPSMinPollRate = 10;
        public UInt16 ServerPort = 48222;
        public RadioConnectionType RadioType = RadioConnectionType.None;
        public Int32 OwnAnalogFleet = 100;
        public Int32 OwnAnalogId = 1001;
        public Int32 OwnDigitalId = 1;
        public Int32 FleetsyncResetTimer = 10;        
        public Int32 NxdnResetTimer = 10;        
        public Int32 DigitalOnlineStatus = 10;        
        public Int32 DigitalOfflineStatus = 11;        
        public Int32 AnalogOnlineStatus = 10;        
        public Int32 AnalogOfflineStatus = 11;
        public Int32 DigitalHornAlertStatus = 70;
        public GenericZone[] NexedgeZones = new GenericZone[0];
        public String LicenseKey = "";
        public ICUUserAccount[] Accounts = new ICUUserAccount[0];
        public IOActiveState TxActiveState = IOActiveState.Low;
        public IOActiveState RxActiveState = IOActiveState.Low;
        public UInt32 Reserved = 0;
        public UInt32 CalviriaRepeaterGpsReportDistanceMeters = 100;
        public UInt32 CalviriaRepeaterId = 1;
        /// <summary>
        /// Placed directly after CalviriaRepeaterId here, earlier than in ICUGetSettingsResponse,
        /// so the two Calviria blocks cannot be matched by position.
        /// </summary>
        public CalviriaRepeaterSlotType CalviriaRepeaterGwSlotType = CalviriaRepeaterSlotType.SingleSlot;
        public String CalviriaRepeaterIpAddress = "";
        public String CalviriaRepeaterSecondGwIpAddress = "";
        public RepeaterSlot CalviriaRepeaterSlot = RepeaterSlot.Slot1;
        public CalviriaRepeaterType CalviriaRepeaterType = TurboVUi.CalviriaRepeaterType.Digital;
        public Byte CalviriaRepeaterCaiNetworkId = 10;
        /// <summary>
        /// Call type precedes call id here; the response stores them the other way round.
        /// </summary>
        public CalviriaCallType CalviriaRepeaterDefaultCallType = CalviriaCallType.Group;
        public UInt32 CalviriaRepeaterDefaultCallId = 10;
        public UInt32 CalviriaMobileId = 1;
        public Byte CalviriaMobileCaiNetworkId = 10;
        public Byte CalviriaMobileCaiGroupId = 225;
        public RTPSettings RTPSettings = new RTPSettings();
        public Boolean CanConfigRadioAliases = false;
        public ICURadioAlias[] RadioAliases = new ICURadioAlias[0];
        public Boolean MultiSpeakEnabled = false;
        public String MultiSpeakUrl = "";
        public String MultiSpeakUserId = "";
        public String MultiSpeakPass = "";
        // BasicRxTx transmit interrupt (sends PTT from server to iris to interrupt tx using different Id)
        public Boolean BasicRxTx_TransmitInterrupt = false;
        public String[] PermPatchConnections = new string[] { };
        public MobileMappingMode MobileMappingMode = MobileMappingMode.LowAccuracy;
        /* End ordering important */
    }

    public class RTPSettings
    {
        public Boolean RTPEnabled = false;
        public RTPDestination[] Desintations = new RTPDestination[0];
    }
    public class RTPDestination
    {
        /// <summary>
        /// Chains to the two-argument constructor with an empty address and GSM, the same values
        /// the field initializers give, so both paths yield identical objects apart from the
        /// arguments.
        /// </summary>
        public RTPDestination()
            : this("", RTPEncodingType.GSM)
        { }

        public String DestinationIPAndPort = "";
        public RTPEncodingType EncodingType = RTPEncodingType.GSM;
        /// <summary>
        /// Reserved1 through Reserved5 are set by neither constructor, so they keep "" and 0 unless
        /// assigned directly.
        /// </summary>
        public String Reserved1 = "";
        public String Reserved2 = "";
        public Int32 Reserved3 = 0;
        public Int32 Reserved4 = 0;
        public Int32 Reserved5 = 0;

        public RTPDestination(string ipAndPort, RTPEncodingType encoding)
        {            
            this.DestinationIPAndPort = ipAndPort;
            this.EncodingType = encoding;
        }                
    }

    public class ICUUserAccount
    {
        public String User = "";
        public String Pass = "";
        public ICUUserAccount() { }
        /// <summary>
        /// Stores user and pass exactly as given, with no hashing, unlike LoginRequest, which keeps
        /// only a hash of its password.
        /// </summary>
        public ICUUserAccount(String user, String pass) { this.User = user; this.Pass = pass; }
    }

    public class GenericZone
    {
        public Int32 Number = 0;
        public String Name = "";
        public GenericChannel[] Channels = new GenericChannel[0];
        public GenericZone() { }
        /// <summary>
        /// ToArray copies the list, so later changes to the caller's list do not reach the zone; a
        /// null list throws here.
        /// </summary>
        public GenericZone(int number, string name, List<GenericChannel> channels) { this.Number = number; this.Name = name; this.Channels = channels.ToArray(); }
    }

    public class GenericChannel
    {
        public Int32 Number = 0;
        public String Name = "";
        /// <summary>
        /// Type, SystemMode, RequiresCallAcknowlegement and AnalogTransmitAniMode have no
        /// initializers, so the parameterless constructor leaves them at their zero or false
        /// defaults.
        /// </summary>
        public Status_ChannelType Type;
        public Status_SystemMode SystemMode;
        public Boolean RequiresCallAcknowlegement;
        public TxAniType AnalogTransmitAniMode;
        public GenericChannel() { }
        public GenericChannel(int number, string name, Status_ChannelType type, Status_SystemMode system_mode, bool requiresCallAck, TxAniType analog_tx_ani_mode)
        {
            this.Number = number;
            this.Name = name;
            this.Type = type;
            this.SystemMode = system_mode;
            this.RequiresCallAcknowlegement = requiresCallAck;
            this.AnalogTransmitAniMode = analog_tx_ani_mode;
        }
    }

    /// <summary>
    /// Six of the response's fields with the same names and types; ConfigGeneralSettingsMsg wraps
    /// one of these. NetworkInfo starts null here, unlike on the response.
    /// </summary>
    public class GeneralSettings
    {
        public String Name;
        public NetworkInfo NetworkInfo;
        public Byte CAINetwork;
        public Byte CAIGroupNetwork;
        public UInt16 ARSPort;
        public UInt16 TMSPort;
    }

    /// <summary>
    /// Shares only the first two fields with the other payloads and then goes straight to error,
    /// without the RandomId that the response has after its version.
    /// </summary>
    public class ICUSetSettingsResponse
    {
        public UInt16 CTIProtocolId;
        public Byte CTIProtocolVersion;
        public ICU_ERROR error;
    }
}
