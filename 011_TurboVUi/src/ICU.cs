/*
 * Lets a configuration client find this gateway and read or change its settings over two
 * transports. UDP requests arrive on ICUPortRx and are answered by broadcasts to ICUPortTx. A TCP
 * SocketListener on ICUPortRx replies on the same connection instead. Both paths go through the
 * same response builders, which read and write GlobalServerSettings and the managers reached
 * through TurboVUi_Gateway_Server. Each UDP datagram carries a four-byte CRC32 of the serialized
 * object ahead of it, and a datagram is acted on only when that checksum matches. The constructor
 * starts the receive thread and the listener, and Dispose stops them.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FileLogLib;
using Shared;
using AsyncSocket;
using System.Collections.Generic;
using TurboVUi.Radio_Adapters.MotoTrbo;
using Calviria.Radio_Adapters.Calviria_Common;
using Calviria.Services.RadioControl;
using Radio_Adapters.Kenwood_NEXEDGE.Common_Functions.ICU_Testing;
using System.Net.NetworkInformation;

namespace TurboVUi
{
    /// <summary>
    /// Creates one UDP socket, one receive thread and one TCP listener in its constructor; Dispose
    /// stops the thread and closes the sockets.
    /// </summary>
    public class ICU : IDisposable
    {
        /// <summary>
        /// Raised through BeginInvoke at the end of an accepted SetSettingsResponse, after the
        /// settings are saved; it is not raised for throttled, unaddressed or rejected requests.
        /// </summary>
        public event OnApplyICUSettingsDel OnApplyICUSettings;

        /// <summary>
        /// Destination port of every UDP broadcast this class sends; nothing here listens on it.
        /// </summary>
        public const ushort ICUPortTx = 48501;
        /// <summary>
        /// Used both to bind the UDP receive socket and to start the TCP listener; UDP and TCP
        /// ports are separate, so both can use the same number.
        /// </summary>
        public const ushort ICUPortRx = 48502;

        /// <summary>
        /// Loop flag for ReceiveUDPThread, cleared by Dispose so the loop ends after the next
        /// Receive returns or throws.
        /// </summary>
        private bool isRunning = true;
        private SocketListener tcpListener;
        private UdpClient udpRecv;
        private Thread thread;
        private TurboVUi_Gateway_Server turboVUi_Gateway_Server;

        /// <summary>
        /// Time of the last accepted set request, shared by the UDP thread and the TCP handlers;
        /// starting at DateTime.MinValue lets the first request pass the five-second throttle.
        /// </summary>
        private DateTime lastSetSettingsRequest = DateTime.MinValue;

        public ICU(TurboVUi_Gateway_Server turboVUi_Gateway_Server)
        {
            this.turboVUi_Gateway_Server = turboVUi_Gateway_Server;

            // If another socket already holds this UDP port, the bind throws a SocketException out
            // of the constructor.
            udpRecv = new UdpClient(ICUPortRx);
            udpRecv.EnableBroadcast = true;
            // The receive thread starts before the TCP listener exists, so UDP requests can be
            // handled while the listener is still being set up.
            thread = new Thread(new ThreadStart(ReceiveUDPThread));
            thread.Start();
            thread.IsBackground = true; //make handle same as parent to stop thread when parent is closed

            //tcpListener
            tcpListener = new SocketListener(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(3));
            tcpListener.Start(ICUPortRx);
            // RegisterObject routes each incoming TCP message of the given type to its handler;
            // only get and set requests are registered, so probes are answered over UDP only.
            tcpListener.RegisterObject<ICUGetSettings>(RECV_ICUGetSettings);
            tcpListener.RegisterObject<ICUSetSettings>(RECV_ICUSetSettings);
        }

        /// <summary>
        /// The finalizer runs Dispose if the owner never did; Dispose suppresses further
        /// finalization as its first step.
        /// </summary>
        ~ICU(){ Dispose(); }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // The flag is cleared before the socket is closed. Closing makes the blocked Receive
            // throw, the empty catch swallows that, and the loop then sees isRunning false and
            // exits.
            isRunning = false;
            if (udpRecv != null)
            {
                FileLog.FlushAllFiles();
                udpRecv.Close();
                // Nulling the client makes a second Dispose skip the flush and the close.
                udpRecv = null;
            }
            if (thread != null)
                thread.Abort();
            tcpListener.Dispose();
        }

        #region UDP stuff
        /// <summary>
        /// Frames obj as a 4-byte CRC32 of the payload followed by the payload, and sends it to
        /// IPAddress.Broadcast on ICUPortTx. A null obj sends nothing; the builders return null
        /// when the adapter has no settings, when the request is for another MAC, or when a set
        /// request is throttled.
        /// </summary>
        private void SendUdpBroadcast(object obj)
        {
            if (obj != null)
            {
                byte[] payload = CustomSerializer.CompactSerializer.Serialize(obj);
                // BitConverter uses the machine's byte order, and ReceiveUDPThread decodes the
                // prefix with BitConverter.ToUInt32 the same way. For example, a 20-byte payload
                // goes out as a 24-byte datagram.
                byte[] crcBytes = BitConverter.GetBytes(Crc32.ComputeChecksum(payload));
                var packet = new List<byte>();
                packet.AddRange(crcBytes);
                packet.AddRange(payload);

                // Each broadcast uses a new UdpClient, so replies are not sent through udpRecv.
                var udpSender = new UdpClient();
                udpSender.EnableBroadcast = true;
                udpSender.Send(packet.ToArray(), packet.Count, new IPEndPoint(IPAddress.Broadcast, ICUPortTx));
                
            }
        }

        /// <summary>
        /// Blocking loop on the background thread: it checks, deserializes and answers each
        /// datagram. Any exception is swallowed and the loop waits for the next datagram, including
        /// a datagram shorter than four bytes and a failed deserialization.
        /// </summary>
        private void ReceiveUDPThread()
        {
            FileLog.Debug("Thread Start: ICU::ReceiveUDPThread");

            // Receive overwrites receivePoint with the sender's address; replies still go to the
            // broadcast address, not back to that endpoint.
            IPEndPoint receivePoint = new IPEndPoint(IPAddress.Any, ICUPortRx);
            while (isRunning)
            {
                try
                {
                    byte[] payload = udpRecv.Receive(ref receivePoint);
                    int availableBytes = udpRecv.Available;

                    // The first four bytes are the sender's CRC; for a shorter datagram ToUInt32
                    // throws and the catch drops the packet.
                    uint rCrc = BitConverter.ToUInt32(payload, 0);

                    var msgList = new List<byte>(payload);
                    // Removing the prefix leaves exactly the bytes the sender checksummed.
                    msgList.RemoveRange(0, 4);

                    payload = msgList.ToArray();
                    uint realCrc = Crc32.ComputeChecksum(payload);

                    // A checksum mismatch drops the datagram silently; no error reply is
                    // broadcast.
                    if (realCrc == rCrc)
                    {
                        object obj = CustomSerializer.CompactSerializer.Deserialize(payload);

                        // Dispatch is by runtime type, and any other type is ignored. Replies are
                        // broadcast, so every listener on ICUPortTx sees them, not only the
                        // requester.
                        if (obj is ICUProbe)
                            SendUdpBroadcast(GetProbeResponse(obj as ICUProbe));
                        else if (obj is ICUGetSettings)
                            SendUdpBroadcast(GetSettingsResponse(obj as ICUGetSettings));
                        else if (obj is ICUSetSettings)
                            SendUdpBroadcast(SetSettingsResponse(obj as ICUSetSettings));
                    }
                }
                catch { }
            }
        }
        #endregion

        /// <summary>
        /// TCP path: the get response goes back on the requesting connection rather than being
        /// broadcast.
        /// </summary>
        private void RECV_ICUGetSettings(SocketConnection sockconn, ICUGetSettings request, ReceiveMessageData<ICUGetSettings> data)
        {
            data.Reply(GetSettingsResponse(request));
        }

        /// <summary>
        /// TCP path for set requests; it shares the five-second throttle with UDP, so a TCP request
        /// within five seconds of an accepted UDP one gets a null response.
        /// </summary>
        private void RECV_ICUSetSettings(SocketConnection sockconn, ICUSetSettings request, ReceiveMessageData<ICUSetSettings> data)
        {
            data.Reply(SetSettingsResponse(request));
        }

        //response to probe, doesnt need a log in
        private ICUProbeResponse GetProbeResponse(ICUProbe probe)
        {
            // Probe replies check neither the admin password nor a DestMac, so every gateway that
            // receives a probe and can read its adapter settings answers.
            NetworkInfo networkSettings = NetworkManagement.GetNetworkSettings(GlobalServerSettings.ServerSettings.NetworkAdapter);
            if (networkSettings != null)
            {
                return new ICUProbeResponse
                {
                    CTIProtocolId = probe.CTIProtocolId,
                    CTIProtocolVersion = probe.CTIProtocolVersion,

                    NetworkInfo = networkSettings,
                    Name = GlobalServerSettings.ServerSettings.GatewayName,
                    ServerPort = (ushort)GlobalServerSettings.ServerSettings.ServerPort,
                    SoftwareVersion = TurboVUi_Gateway_Server.MajVersion + "." + TurboVUi_Gateway_Server.MinVersion + "." + TurboVUi_Gateway_Server.BuildVersion,
                    RadioType = TurboVUi_Gateway_Server.settingsManager.GetRadioConnectionType(),
                };
            }
            // With no network settings for the configured adapter the probe goes unanswered, since
            // null is not broadcast.
            return null;
        }

        /// <summary>
        /// The password check runs before the adapter lookup and the DestMac filter. A wrong
        /// password therefore gets ERROR_AUTHENTICATION from every gateway that receives the
        /// request. A correct password gets a full reply only from the gateway whose MAC matches,
        /// or from all of them when DestMac is empty.
        /// </summary>
        private ICUGetSettingsResponse GetSettingsResponse(ICUGetSettings obj)
        {
            if (!TurboVUi_Gateway_Server.accountManager.IsAdminPassword(obj.LoginPassword))
                return new ICUGetSettingsResponse() { error = ICU_ERROR.ERROR_AUTHENTICATION };

            NetworkInfo networkSettings = NetworkManagement.GetNetworkSettings(GlobalServerSettings.ServerSettings.NetworkAdapter);
            if (networkSettings != null)
            {
                // An empty DestMac addresses every gateway; otherwise only the one whose adapter
                // MAC equals DestMac replies, and the others return null.
                if (obj.DestMac == "" || obj.DestMac == networkSettings.MACAddress)
                {
                    var resp = new ICUGetSettingsResponse();
                    // The version is Major.Minor.Build; for example, 2, 5 and 11 give "2.5.11".
                    // Probe replies use the same format.
                    resp.SoftwareVersion = TurboVUi_Gateway_Server.MajVersion + "." + TurboVUi_Gateway_Server.MinVersion + "." + TurboVUi_Gateway_Server.BuildVersion;
                    resp.GatewaySerialNumber = TurboVUi_Gateway_Server.settingsManager.GetGatewaySerialNumber();

                    resp.CTIProtocolId = obj.CTIProtocolId;
                    resp.CTIProtocolVersion = obj.CTIProtocolVersion;

                    resp.NetworkInfo = networkSettings;
                    // An empty NTPServer tells the client NTP is off; SetSettingsResponse reads an
                    // empty value the same way and then takes the clock from time.
                    resp.NTPServer = GlobalServerSettings.ServerSettings.EnableNTP ? GlobalServerSettings.ServerSettings.NTPHost : "";
                    resp.Name = GlobalServerSettings.ServerSettings.GatewayName;

                    resp.UserPassword = GlobalServerSettings.ServerSettings.UserPassword;
                    
                    // These casts narrow int settings to the wire field types. In an unchecked
                    // context an out-of-range value wraps; for example, a CAINetwork of 300 would
                    // be sent as 44.
                    resp.RadioId = (uint)GlobalServerSettings.ServerSettings.RadioId;
                    resp.CAINetwork = (byte)GlobalServerSettings.ServerSettings.CAINetwork;
                    resp.CAIGroupNetwork = (byte)GlobalServerSettings.ServerSettings.CAIGroupNetwork;
                    resp.ARSPort = (ushort)GlobalServerSettings.ServerSettings.ARSPort;
                    resp.TMSPort = (ushort)GlobalServerSettings.ServerSettings.TMSPort;

                    resp.time = SettingsManager.GetUniversalDateTime();

                    // Zones are read from the radio only when the connected adapter is a
                    // MotoTrboRadio; otherwise an empty, non-null array is sent.
                    if (TurboVUi_Gateway_Server.iRadioProxy.IRadio is MotoTrboRadio)
                    {
                        MotoTrboRadio iradio = TurboVUi_Gateway_Server.iRadioProxy.IRadio as MotoTrboRadio;
                        MotoTrboFunctions functions = iradio.Functions as MotoTrboFunctions;
                        resp.Zones = functions.GetAllMototrboZonesChans();
                    }
                    else
                    {
                        resp.Zones = new Zone[0];
                    }

                    resp.GPSEnabled = GlobalServerSettings.ServerSettings.GPSEnabled;
                    resp.GPSMode = GlobalServerSettings.ServerSettings.GPSMode;
                    resp.GPSPollList = GlobalServerSettings.ServerSettings.GPSPollList;
                    resp.GPSMinPollRate = (ushort)GlobalServerSettings.ServerSettings.GPSMinimumPollRateSecs;

                    // Analog4WireTOT comes from the watchdog IO2Reset field, the same field
                    // SetSettingsResponse writes it back to.
                    resp.Analog4WireTOT = (ushort)GlobalServerSettings.ServerSettings.WatchdogInterface.IO2Reset;

                    resp.ARSRefreshRate = (byte)GlobalServerSettings.ServerSettings.ARSRefreshRate;

                    resp.ServerPort = (ushort)GlobalServerSettings.ServerSettings.ServerPort;

                    //---kenwood
                    resp.RadioType = TurboVUi_Gateway_Server.settingsManager.GetRadioConnectionType();

                    resp.OwnAnalogFleet = GlobalServerSettings.ServerSettings.KenwoodRadio.OwnAnalogFleet;
                    resp.OwnAnalogId = GlobalServerSettings.ServerSettings.KenwoodRadio.OwnAnalogId;
                    resp.OwnDigitalId = GlobalServerSettings.ServerSettings.KenwoodRadio.OwnDigitalId;
                    resp.FleetsyncResetTimer = GlobalServerSettings.ServerSettings.KenwoodRadio.FleetsyncResetTimer;
                    resp.NxdnResetTimer = GlobalServerSettings.ServerSettings.KenwoodRadio.NxdnResetTimer;

                    resp.DigitalHornAlertStatus = GlobalServerSettings.ServerSettings.KenwoodRadio.DigitalHornAlertStatus;
                    resp.DigitalOnlineStatus = GlobalServerSettings.ServerSettings.KenwoodRadio.DigitalOnlineStatus;
                    resp.DigitalOfflineStatus = GlobalServerSettings.ServerSettings.KenwoodRadio.DigitalOfflineStatus;
                    resp.AnalogOnlineStatus = GlobalServerSettings.ServerSettings.KenwoodRadio.AnalogOnlineStatus;
                    resp.AnalogOfflineStatus = GlobalServerSettings.ServerSettings.KenwoodRadio.AnalogOfflineStatus;

                    resp.NexedgeZones = GlobalServerSettings.ServerSettings.KenwoodRadio.Zones;
                    resp.LicenseKey = TurboVUi_Gateway_Server.settingsManager.GetKey();
                    resp.TxActiveState = GlobalServerSettings.ServerSettings.Analog4Wire.TxActiveState;
                    resp.RxActiveState = GlobalServerSettings.ServerSettings.Analog4Wire.RxActiveState;
                    resp.BasicRxTx_TransmitInterrupt = GlobalServerSettings.ServerSettings.Analog4Wire.TransmitInterrupt;

                    //accounts
                    resp.Accounts = (from a in TurboVUi_Gateway_Server.accountManager.GetAllUserAccounts()
                                     select new ICUUserAccount(a.user, a.password)).ToArray();

                    // hasSoloLicensesParam, CanConfigRadioAliases and mobileMappingOptionAvailable
                    // are set true unconditionally in this reply.
                    resp.hasSoloLicensesParam = true;
                    resp.SoloLicenses = TurboVUi_Gateway_Server.settingsManager.GetSoloClientLicenses();

                    //radio aliases
                    resp.CanConfigRadioAliases = true;
                    // Each alias id is cast to uint and its group flag becomes GROUP or
                    // INDIVIDUAL; SetSettingsResponse maps these back the same way.
                    resp.RadioAliases = (from r in TurboVUi_Gateway_Server.radioAliasManager.GetAllRadioAliases()
                                         select new ICURadioAlias
                                         {
                                             RadioId = (uint)r.mototrboId,
                                             Alias = r.name,
                                             Type = r.isGroup ? ICURadioAliasType.GROUP : ICURadioAliasType.INDIVIDUAL,
                                         }).ToArray();
                    //--- calviria

                    var calviriaRepeaterSettings = GlobalServerSettings.ServerSettings.CalviriaRepeater;
                    var calviriaNetworkSettings = calviriaRepeaterSettings.NetworkSettings;

                    resp.CalviriaRepeaterId = calviriaNetworkSettings.RepeaterID;

                    resp.CalviriaRepeaterDefaultCallId = calviriaRepeaterSettings.DefaultCallId;

                    // A DefaultCallType outside these three cases leaves
                    // CalviriaRepeaterDefaultCallType at its default value.
                    switch (calviriaRepeaterSettings.DefaultCallType)
                    {
                        case CallType.Private: resp.CalviriaRepeaterDefaultCallType = CalviriaCallType.Private; break;
                        case CallType.Group: resp.CalviriaRepeaterDefaultCallType = CalviriaCallType.Group; break;
                        case CallType.All: resp.CalviriaRepeaterDefaultCallType = CalviriaCallType.All; break;
                    }

                    // An unknown slot or signal type throws ArgumentException out of the whole
                    // method; on the UDP path the empty catch then drops the request with no
                    // reply.
                    switch (calviriaNetworkSettings.SlotTarget)
                    {
                        case FileRepeaterSlot.Slot1: resp.CalviriaRepeaterSlot = RepeaterSlot.Slot1; calviriaNetworkSettings.SlotTarget = FileRepeaterSlot.Slot1; break;
                        case FileRepeaterSlot.Slot2: resp.CalviriaRepeaterSlot= RepeaterSlot.Slot2; break;
                        default: throw new ArgumentException($"unhandled slot {calviriaNetworkSettings.SlotTarget}");
                    }

                    resp.CalviriaRepeaterCaiNetworkId = calviriaNetworkSettings.RepeaterCaiNetworkId;

                    switch (calviriaNetworkSettings.SignalType)
                    {
                        case RepeaterSignalType.Digital: resp.CalviriaRepeaterType = CalviriaRepeaterType.DIGITAL; break;
                        case RepeaterSignalType.Analog: resp.CalviriaRepeaterType = CalviriaRepeaterType.ANALOG; break;
                        default: throw new ArgumentException($"unhandled repeater type {calviriaNetworkSettings.SignalType}");
                    }

                    resp.CalviriaRepeaterGwSlotType = calviriaRepeaterSettings.SlotType;
                    resp.CalviriaRepeaterSecondGwIpAddress = calviriaRepeaterSettings.SecondaryGatewayIp;
                    resp.CalviriaRepeaterIpAddress = calviriaRepeaterSettings.RepeaterIp;
                    resp.CalviriaRepeaterGpsReportDistanceMeters = calviriaRepeaterSettings.GPSTriggerTravelDistanceMeters;

                    resp.CalviriaMobileId = GlobalServerSettings.ServerSettings.CalviriaMobile.MobileRadioId;
                    resp.CalviriaMobileCaiNetworkId = GlobalServerSettings.ServerSettings.CalviriaMobile.CaiNetworkId;
                    resp.CalviriaMobileCaiGroupId = GlobalServerSettings.ServerSettings.CalviriaMobile.CaiGroupId;

                    resp.HasRTPOption = TurboVUi_Gateway_Server.settingsManager.AllowVoiceRecorder();

                    // Only the first saved RTP destination is reported, even when several are
                    // saved. With none saved, RTP is reported as disabled whatever the saved
                    // RTPEnabled flag says.
                    if (GlobalServerSettings.ServerSettings.RTPSettings != null &&
                        GlobalServerSettings.ServerSettings.RTPSettings.Desintations.Length > 0)
                    {
                        resp.RTPSettings.RTPEnabled = GlobalServerSettings.ServerSettings.RTPSettings.RTPEnabled;
                        RTPDesintationFileSettings destFileSettings = GlobalServerSettings.ServerSettings.RTPSettings.Desintations[0];
                        resp.RTPSettings.Desintations = new RTPDestination[] { new RTPDestination(destFileSettings.ipAndPort, destFileSettings.encoding) };
                    }
                    else
                    {
                        resp.RTPSettings.RTPEnabled = false;
                    }

                    // Each Has flag comes from a settingsManager check; the fields after it carry
                    // the saved configuration whatever that check returns.
                    resp.HasMultiSpeakOption = TurboVUi_Gateway_Server.settingsManager.AllowMultispeak();
                    resp.MultiSpeakEnabled = GlobalServerSettings.ServerSettings.MultiSpeak.Enabled;
                    resp.MultiSpeakUrl = GlobalServerSettings.ServerSettings.MultiSpeak.Url;
                    resp.MultiSpeakUserId = GlobalServerSettings.ServerSettings.MultiSpeak.UserID;
                    resp.MultiSpeakPass = GlobalServerSettings.ServerSettings.MultiSpeak.Password;

                    resp.HasPermPatchFeature = TurboVUi_Gateway_Server.settingsManager.AllowPersistentPatch();
                    resp.PermPatchConnections = GlobalServerSettings.ServerSettings.PatchConnections;

                    resp.mobileMappingLicensed = TurboVUi_Gateway_Server.settingsManager.MobileMappingEnabled();
                    resp.mobileMappingOptionAvailable = true;
                    resp.MobileMappingMode = GlobalServerSettings.ServerSettings.MobileMappingMode;

                    // The settings are filled in whatever the radio state, and error only reports
                    // that state: connected and scanning gives ERROR_SCANENABLED, connected and
                    // not scanning gives ERROR_NONE, and not connected gives ERROR_RADIOBUSY.
                    if (TurboVUi_Gateway_Server.iRadioProxy.Connection.IsRadioConnected())
                    {
                        if (TurboVUi_Gateway_Server.iRadioProxy.Functions.IsScanEnabled())
                            resp.error = ICU_ERROR.ERROR_SCANENABLED;
                        else
                            resp.error = ICU_ERROR.ERROR_NONE;
                    }
                    else
                    {
                        resp.error = ICU_ERROR.ERROR_RADIOBUSY;
                    }

                    return resp;
                }
            }

            // Null means nothing is sent on the UDP path.
            return null;
        }

        /// <summary>
        /// Checks run in this order: throttle, DestMac, admin password, network validity, then key
        /// or radio type. A throttled or unaddressed request returns null. Any later failure
        /// returns a response carrying that error, with no settings written apart from a key that
        /// SetKey has already accepted.
        /// </summary>
        private ICUSetSettingsResponse SetSettingsResponse(ICUSetSettings obj)
        {
            // One request per five seconds is accepted. If one is accepted at t=0, a request at
            // t=3 returns null and leaves the timestamp unchanged, and one at t=6 is accepted. The
            // timestamp is updated before any other check, so a request later rejected for MAC or
            // password still starts a new window.
            if ((DateTime.Now.Subtract(lastSetSettingsRequest)).TotalSeconds > 5)
                lastSetSettingsRequest = DateTime.Now;
            else
                return null;
            
            Console.WriteLine("ICU::SetSettingsResponse()");

            NetworkInfo networkSettings = NetworkManagement.GetNetworkSettings(GlobalServerSettings.ServerSettings.NetworkAdapter);
            ICUSetSettingsResponse resp = null;
            // Unlike GetSettingsResponse, the MAC filter runs before the password check here, so
            // an unaddressed gateway returns null rather than an authentication error.
            if (obj.DestMac == "" || obj.DestMac == networkSettings.MACAddress)
            {
                resp = new ICUSetSettingsResponse();
                resp.CTIProtocolId = obj.CTIProtocolId;
                resp.CTIProtocolVersion = obj.CTIProtocolVersion;

                if (!TurboVUi_Gateway_Server.accountManager.IsAdminPassword(obj.LoginPassword))
                {
                    resp.error = ICU_ERROR.ERROR_AUTHENTICATION;
                    return resp;
                }

                // Network info is validated before anything is applied, so invalid addressing
                // rejects the whole request.
                if (!NetworkManagement.IsNetworkValid(obj.NetworkInfo))
                {
                    resp.error = ICU_ERROR.ERROR_NETWORK_SETTINGS;
                    return resp;
                }

                // A non-empty key is passed to SetKey and must be accepted. Without a key, the
                // requested RadioType must equal the current connection type, so the radio type
                // changes only together with a new key.
                if (!string.IsNullOrEmpty(obj.LicenseKey))
                {
                    if (!TurboVUi_Gateway_Server.settingsManager.SetKey(obj.LicenseKey))
                    {
                        resp.error = ICU_ERROR.ERROR_BADLICENSE;
                        return resp;
                    }
                }
                else
                {
                    //check to see if the licence key allows to change the radio type.

                    if (TurboVUi_Gateway_Server.settingsManager.GetRadioConnectionType() != obj.RadioType)
                    {
                        resp.error = ICU_ERROR.ERROR_LICENSE_DENIED;
                        return resp;
                    }
                }

                // Every request that reaches this point is reported as ERROR_NONE. The values
                // below are assigned into GlobalServerSettings in memory and written by
                // SaveSettings at the end.
                resp.error = ICU_ERROR.ERROR_NONE;

                GlobalServerSettings.ServerSettings.NetworkInfo = obj.NetworkInfo;

                GlobalServerSettings.ServerSettings.GatewayName = obj.Name;
                GlobalServerSettings.ServerSettings.CAINetwork = obj.CAINetwork;
                GlobalServerSettings.ServerSettings.CAIGroupNetwork = obj.CAIGroupNetwork;
                GlobalServerSettings.ServerSettings.ARSPort = obj.ARSPort;
                GlobalServerSettings.ServerSettings.TMSPort = obj.TMSPort;

                // A null or empty zone list keeps the saved zones instead of clearing them.
                if (obj.Zones != null && obj.Zones.Length > 0)
                    GlobalServerSettings.ServerSettings.Zones = obj.Zones;

                GlobalServerSettings.ServerSettings.RadioId = (int)obj.RadioId;

                // A null or empty NTPServer disables NTP and passes obj.time to
                // SettingsManager.SetDateTime; a host name enables NTP and leaves the time alone.
                if (string.IsNullOrEmpty(obj.NTPServer)) {
                    GlobalServerSettings.ServerSettings.EnableNTP = false;
                    SettingsManager.SetDateTime(obj.time);
                } else {
                    GlobalServerSettings.ServerSettings.EnableNTP = true;
                    GlobalServerSettings.ServerSettings.NTPHost = obj.NTPServer;
                }

                // Empty passwords leave the current admin and user passwords unchanged.
                if (!string.IsNullOrEmpty(obj.AdminPassword))
                {
                    TurboVUi_Gateway_Server.accountManager.ChangePassword("admin", obj.AdminPassword);
                }
                if (!string.IsNullOrEmpty(obj.UserPassword))
                {
                    GlobalServerSettings.ServerSettings.UserPassword = obj.UserPassword;
                }

                GlobalServerSettings.ServerSettings.GPSEnabled = obj.GPSEnabled;
                GlobalServerSettings.ServerSettings.GPSMode = obj.GPSMode;
                GlobalServerSettings.ServerSettings.GPSPollList = obj.GPSPollList;
                GlobalServerSettings.ServerSettings.GPSMinimumPollRateSecs = obj.GPSMinPollRate;
                GlobalServerSettings.ServerSettings.WatchdogInterface.IO2Reset = obj.Analog4WireTOT;//no matter what device is connected the watchdog interface IO2Reset will be last used Analog4WireTOT

                GlobalServerSettings.ServerSettings.ARSRefreshRate = obj.ARSRefreshRate;

                // A ServerPort of 0 keeps the current port; any value from 1 up replaces it.
                if (obj.ServerPort >= 1)
                {
                    GlobalServerSettings.ServerSettings.ServerPort = obj.ServerPort;
                }
                GlobalServerSettings.ServerSettings.KenwoodRadio.OwnAnalogFleet = obj.OwnAnalogFleet;
                GlobalServerSettings.ServerSettings.KenwoodRadio.OwnAnalogId = obj.OwnAnalogId;
                GlobalServerSettings.ServerSettings.KenwoodRadio.OwnDigitalId = obj.OwnDigitalId;
                GlobalServerSettings.ServerSettings.KenwoodRadio.FleetsyncResetTimer = obj.FleetsyncResetTimer;
                GlobalServerSettings.ServerSettings.KenwoodRadio.NxdnResetTimer = obj.NxdnResetTimer;

                GlobalServerSettings.ServerSettings.KenwoodRadio.DigitalHornAlertStatus = obj.DigitalHornAlertStatus;
                GlobalServerSettings.ServerSettings.KenwoodRadio.DigitalOnlineStatus = obj.DigitalOnlineStatus;
                GlobalServerSettings.ServerSettings.KenwoodRadio.DigitalOfflineStatus = obj.DigitalOfflineStatus;
                GlobalServerSettings.ServerSettings.KenwoodRadio.AnalogOnlineStatus = obj.AnalogOnlineStatus;
                GlobalServerSettings.ServerSettings.KenwoodRadio.AnalogOfflineStatus = obj.AnalogOfflineStatus;

                GlobalServerSettings.ServerSettings.KenwoodRadio.Zones = obj.NexedgeZones;

                // Accounts are rebuilt only when the request carries at least one. All accounts
                // are cleared and admin is re-added with AdminPassword. When no AdminPassword was
                // sent, admin gets LoginPassword, which has already passed IsAdminPassword. Each
                // listed user is then added, and SaveAccounts runs once after all the adds.
                if (obj.Accounts != null && obj.Accounts.Length > 0)
                {
                    TurboVUi_Gateway_Server.accountManager.ClearAccounts();
                    TurboVUi_Gateway_Server.accountManager.AddUserAccount(new UserAccount("admin", string.IsNullOrEmpty(obj.AdminPassword) ? obj.LoginPassword : obj.AdminPassword, true), false);
                    foreach (var a in obj.Accounts)
                        TurboVUi_Gateway_Server.accountManager.AddUserAccount(new UserAccount(a.User, a.Pass, false), false);

                    TurboVUi_Gateway_Server.accountManager.SaveAccounts();
                }

                //set radio aliases
                if (obj.CanConfigRadioAliases)
                {
                    // When CanConfigRadioAliases is set, the alias list is replaced as a whole; an
                    // empty RadioAliases leaves no aliases.
                    TurboVUi_Gateway_Server.radioAliasManager.ClearAliases();
                    foreach (var a in obj.RadioAliases)
                    {
                        RadioAlias radio = new RadioAlias();
                        radio.mototrboId = a.RadioId;
                        radio.isGroup = a.Type == ICURadioAliasType.GROUP;
                        radio.name = a.Alias;
                        TurboVUi_Gateway_Server.radioAliasManager.AddRadioAlias(radio, false);
                    }
                }

                GlobalServerSettings.ServerSettings.Analog4Wire.RxActiveState = obj.RxActiveState;
                GlobalServerSettings.ServerSettings.Analog4Wire.TxActiveState = obj.TxActiveState;
                GlobalServerSettings.ServerSettings.Analog4Wire.TransmitInterrupt = obj.BasicRxTx_TransmitInterrupt;

                // Calviria.
                //set aplication settings file
                GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.RepeaterID = obj.CalviriaRepeaterId;
                GlobalServerSettings.ServerSettings.CalviriaRepeater.DefaultCallId = obj.CalviriaRepeaterDefaultCallId;
                // A call type outside these three cases leaves the saved DefaultCallType
                // unchanged.
                switch (obj.CalviriaRepeaterDefaultCallType)
                {
                    case CalviriaCallType.All: GlobalServerSettings.ServerSettings.CalviriaRepeater.DefaultCallType = CallType.All; break;
                    case CalviriaCallType.Private: GlobalServerSettings.ServerSettings.CalviriaRepeater.DefaultCallType = CallType.Private; break;
                    case CalviriaCallType.Group: GlobalServerSettings.ServerSettings.CalviriaRepeater.DefaultCallType = CallType.Group;  break;
                }
                // An unknown slot or repeater type throws here, after the fields above are
                // assigned in memory but before SaveSettings runs.
                switch (obj.CalviriaRepeaterSlot) {
                    case RepeaterSlot.Slot1: GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.SlotTarget = FileRepeaterSlot.Slot1; break;
                    case RepeaterSlot.Slot2: GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.SlotTarget = FileRepeaterSlot.Slot2; break;
                    default: throw new ArgumentException($"unhandled slot {obj.CalviriaRepeaterSlot}");
                }
                GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.RepeaterCaiNetworkId = obj.CalviriaRepeaterCaiNetworkId;
                switch (obj.CalviriaRepeaterType) {
                    case CalviriaRepeaterType.DIGITAL: GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.SignalType = RepeaterSignalType.Digital; break;
                    case CalviriaRepeaterType.ANALOG: GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.SignalType = RepeaterSignalType.Analog; break;
                    default: throw new ArgumentException($"unhandled repeater type {obj.CalviriaRepeaterType}");
                }
                GlobalServerSettings.ServerSettings.CalviriaRepeater.SecondaryGatewayIp = obj.CalviriaRepeaterSecondGwIpAddress;
                GlobalServerSettings.ServerSettings.CalviriaRepeater.RepeaterIp = obj.CalviriaRepeaterIpAddress;
                GlobalServerSettings.ServerSettings.CalviriaRepeater.SlotType = obj.CalviriaRepeaterGwSlotType;
                GlobalServerSettings.ServerSettings.CalviriaRepeater.GPSTriggerTravelDistanceMeters = obj.CalviriaRepeaterGpsReportDistanceMeters;

                GlobalServerSettings.ServerSettings.CalviriaMobile.MobileRadioId = obj.CalviriaMobileId;
                GlobalServerSettings.ServerSettings.CalviriaMobile.CaiNetworkId = obj.CalviriaMobileCaiNetworkId;
                GlobalServerSettings.ServerSettings.CalviriaMobile.CaiGroupId = obj.CalviriaMobileCaiGroupId;
                GlobalServerSettings.ServerSettings.CalviriaMobile.GPSTriggerTravelDistanceMeters = obj.CalviriaRepeaterGpsReportDistanceMeters; // save this to both so its in sync no matter what device is connected

                //RTP
                
                RTPServerFileSettings rtpServerSettings = GlobalServerSettings.ServerSettings.RTPSettings;
                rtpServerSettings.RTPEnabled = obj.RTPSettings.RTPEnabled;
                // Unlike the get path, every destination sent is stored in order, replacing the
                // saved array; an empty array leaves none.
                rtpServerSettings.Desintations = new RTPDesintationFileSettings[obj.RTPSettings.Desintations.Length];
                for(int i=0; i < obj.RTPSettings.Desintations.Length; i++)
                {
                    RTPDestination destination = obj.RTPSettings.Desintations[i];
                    rtpServerSettings.Desintations[i] = new RTPDesintationFileSettings(destination.DestinationIPAndPort, destination.EncodingType);
                }

                //MultiSpeak
                GlobalServerSettings.ServerSettings.MultiSpeak.Enabled = obj.MultiSpeakEnabled;
                GlobalServerSettings.ServerSettings.MultiSpeak.Url = obj.MultiSpeakUrl;
                GlobalServerSettings.ServerSettings.MultiSpeak.UserID = obj.MultiSpeakUserId;
                GlobalServerSettings.ServerSettings.MultiSpeak.Password = obj.MultiSpeakPass;

                //Mobile Mapping
                GlobalServerSettings.ServerSettings.MobileMappingMode = obj.MobileMappingMode;

                GlobalServerSettings.ServerSettings.PatchConnections = obj.PermPatchConnections;

                // All changes above are written in one save, and the event is raised only after
                // it.
                GlobalServerSettings.ServerSettings.SaveSettings(false);

                // BeginInvoke runs the handlers on a thread-pool thread, so the response is
                // returned without waiting for them.
                if (OnApplyICUSettings != null)
                    OnApplyICUSettings.BeginInvoke(null, null);
            }
            // Null here means the request was throttled or addressed to another MAC, and nothing
            // is broadcast on UDP.
            return resp;
        }
    }
}
