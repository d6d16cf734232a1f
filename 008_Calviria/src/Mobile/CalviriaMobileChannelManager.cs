using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Calviria.Services.RadioControl;
using System.Timers;

namespace Calviria.Mobile
{
    /// <summary>
    /// Raised from every UpdateChannelInfo call, including when a channel scan finishes, so
    /// handlers can see the same zone and channel more than once.
    /// </summary>
    public delegate void ChannelChangedHandler(CalviriaMobileChannelManager manager);

    /// <summary>
    /// This class controls channel configuration for a specific radio connection.
    /// It configures the radio to report all channel changes, allowing 
    /// channel change to be controlled by the radio and not the controller.
    /// </summary>
    public class CalviriaMobileChannelManager : IDisposable
    {
        /// <summary>
        /// Built only when both numbers resolve against the scanned zone list.
        /// </summary>
        public class ZoneAndChannelData
        {
            public CalviriaZone Zone { get; private set; }
            public CalviriaChannel Channel { get; private set; }
            public ZoneAndChannelData(CalviriaZone zone, CalviriaChannel channel)
            {
                Zone = zone;
                Channel = channel;
            }
        }
        
        /// <summary>
        /// Zone and Channel stay null until the radio reports them. The aliases start empty so
        /// readers never get null strings.
        /// </summary>
        public class CurrentChannelInfo
        {
            public String ChannelAlias { get; set; }
            public String ZoneAlias { get; set; }
            public ushort? Zone { get; set; }
            public ushort? Channel { get; set; }
            public CurrentChannelInfo()
            {
                ZoneAlias = "";
                ChannelAlias = "";
            }
        }

        public event ChannelChangedHandler ChannelChanged;
        public event ChannelConfigurationChanged KnownChannelsChanged;

        // Incoming events/data from the radio
        private readonly ICalviriaMobileSocket socket;
        // Class that needs to know about zone and channel changes
        private readonly CalviriaMobileChannelScanner channelScanner;

        private CurrentChannelInfo channelInfo;
        private readonly System.Timers.Timer configTimer;

        private bool isChannelUpdated;
        public CalviriaMobileChannelManager(ICalviriaMobileSocket rcpSocket)
        {
            if(rcpSocket == null)
                throw new ArgumentNullException("socket");

            this.socket = rcpSocket;
            this.socket.ConnectionChange += socket_ConnectionChange;
            this.socket.DataReceived += socket_DataReceived;
            this.channelInfo = new CurrentChannelInfo();
            // Fires every 5000 ms. While connected, it resends the read request until a successful
            // zone/channel reply sets isChannelUpdated.
            this.configTimer = new System.Timers.Timer(5000);
            this.configTimer.Elapsed += configTimer_Elapsed;
            this.isChannelUpdated = false;

            InitializeRadioForChannelManager();

            // Component to scan and store radio information about what channels
            // are known by the radio.
            channelScanner = new CalviriaMobileChannelScanner(rcpSocket);
            channelScanner.ChannelsChanged += channelScanner_ChannelsChanged;

            if (this.socket.IsConnected())
            {
                ConfigureBroadcastReports();
            }
            configTimer.Start();
        }

        // The list of zone/channel data for the radio has updated.
        // If we have populated channel data, fire the change events.
        private void channelScanner_ChannelsChanged(CalviriaMobileChannelScanner scanner)
        {
            // Copied locally because socket_ConnectionChange can replace channelInfo on another
            // thread.
            var info = this.channelInfo;
            // Reapplies the known numbers so aliases resolved before the scan finished, which were
            // empty, are looked up again.
            if (info.Zone.HasValue && info.Channel.HasValue)
            {
                UpdateChannelInfo(info.Zone.Value, info.Channel.Value);
            }

            if (KnownChannelsChanged != null)
            {
                KnownChannelsChanged(this);
            }
        }

        public void ScanChannels()
        {
            this.channelScanner.ScanChannels();
        }

        public IEnumerable<CalviriaZone> GetAllZones()
        {
            return this.channelScanner.GetChannels();
        }

        /// <summary>
        /// Sends only while connected. An IOException is logged and swallowed, so callers get no
        /// sign the command was dropped.
        /// </summary>
        private void safeSend(object payload)
        {
            if (socket.IsConnected())
            {
                try
                {
                    this.socket.Send(payload);
                }
                catch (IOException e)
                {
                    LogError("ChannelManager.safeSend: " + e);
                }
            }
        }

        private void Log(string msg){
				CalviriaLogger.Debug (msg);
		}

        private void LogError(string msg){
				CalviriaLogger.Error (msg);
		}

        /// <summary>
        /// Simulates one button press. The resulting channel is learned later from the radio's
        /// reports in socket_DataReceived.
        /// </summary>
        public void ChannelUp()
        {
            var op = new ButtonAndKeyboardOperationRequest(ButtonAndKeyboardOperationRequest.Button.ChannelUp,ButtonAndKeyboardOperationRequest.ButtonOperation.Press);
            safeSend(op);
        }

        public void ChannelDown()
        {
            var op = new ButtonAndKeyboardOperationRequest(ButtonAndKeyboardOperationRequest.Button.ChannelDown, ButtonAndKeyboardOperationRequest.ButtonOperation.Press);
            safeSend(op);
        }

        public void ZoneUp()
        {
            var op = new ButtonAndKeyboardOperationRequest(ButtonAndKeyboardOperationRequest.Button.ZoneUp, ButtonAndKeyboardOperationRequest.ButtonOperation.Press);
            safeSend(op);
        }

        public void ZoneDown()
        {
            var op = new ButtonAndKeyboardOperationRequest(ButtonAndKeyboardOperationRequest.Button.ZoneDown, ButtonAndKeyboardOperationRequest.ButtonOperation.Press);
            safeSend(op);
        }

        /// <summary>
        /// Runs on a thread-pool thread and repeats the read until a successful reply arrives.
        /// </summary>
        void configTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (socket.IsConnected() && !isChannelUpdated)
            {
                InitializeRadioForChannelManager();
            }
        }

        /// <summary>
        /// Sets the radio to the specified zone and channel.
        /// </summary>
        /// <param name="zoneNum">Zone to switch to</param>
        /// <param name="channelNum">Channel to switch to</param>
        /// <returns>true if specified zone and channel are known by the radio and can be set</returns>
        /// <exception cref="ArgumentException">Specified zone or channel is unknown/invalid</exception>
        public bool SetZoneChannel(ushort zoneNum, ushort channelNum)
        {
            // Zones are checked against the scanned list, so before any scan completes every zone
            // is unknown and this throws. channelInfo is not changed here; it follows the radio's
            // own reply or report.
            var zones = GetAllZones();
            var zone = zones.FirstOrDefault(s => s.Number == zoneNum);
            if (zone != null)
            {
                var channel = zone.Channels.FirstOrDefault(s => s.Number == channelNum);
                if (channel != null)
                {
                    var request = new ZoneAndChannelOperationRequest(ZoneAndChannelOperationRequest.Operation.Set, zoneNum, channelNum);
                    var reply = socket.SendAndWaitForReply<ZoneAndChannelOperationReply>(request, TimeSpan.FromSeconds(5));
                    // A timeout (null reply) or any non-success result gives false.
                    if (reply != null && reply.ResultCode == ZoneAndChannelOperationReply.Result.Success)
                        return true;
                }
                else
                {
                    throw new ArgumentException("Unknown channel " + channelNum);
                }
            }
            else
            {
                throw new ArgumentException("unknown zone " + zoneNum);
            }
            return false;
        }

        // Send a message to the radio requesting the zone and channel that
        // the radio is currently tuned to.
        private void InitializeRadioForChannelManager()
        {
            // A Read sends zone and channel as 0. The answer arrives as a
            // ZoneAndChannelOperationReply in socket_DataReceived.
            var payload = new ZoneAndChannelOperationRequest(ZoneAndChannelOperationRequest.Operation.Read, 0, 0);
            safeSend(payload);
        }

        // Given a zone number, returns the zone name
        private string getZoneAlias(ushort zoneNum)
        {
            var zones = GetAllZones();
            var zone = zones.FirstOrDefault(s => s.Number == zoneNum);
            if (zone != null)
            {
                return zone.Alias;
            }
            return "";
        }

        // Given a zone number, and channel number, returns the channel name
        private string getChannelAlias(ushort zoneNum, ushort channelNum)
        {
            var zones = GetAllZones();
            var zone = zones.FirstOrDefault(s => s.Number == zoneNum);
            if (zone != null)
            {
                var channel = zone.Channels.FirstOrDefault(s => s.Number == channelNum);
                if (channel != null)
                {
                    return channel.Alias;
                }
            }
            return "";
        }

        // Safely sends the payload and wait for a reply of the specified time.
        // The waiting portion uses a timeout from another thread to prevent hanging waiting
        // for a reply when the socket closes.
        private T safeSendAndWait<T>(object payload, TimeSpan waitTime)
        {
            // Accepts the first reply of type T.
            return safeSendAndWait<T>(payload, (T temp) => { return true; }, waitTime);
        }

        private T safeSendAndWait<T>(object payload,
            IsDesiredReply<T> replyCheck)
        {
            // Waits 3 seconds by default.
            return safeSendAndWait<T>(payload, replyCheck, TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Returns default(T), which is null for reply classes, when disconnected or on
        /// IOException.
        /// </summary>
        private T safeSendAndWait<T>(object payload, IsDesiredReply<T> replyCheck, TimeSpan waitTime)
        {
            if (socket.IsConnected())
            {
                try
                {
                    return this.socket.SendAndWaitForReply<T>(payload, waitTime, replyCheck);
                }
                catch (IOException)
                {
                    return default(T);
                }
            }
            return default(T);
        }

        /// <summary>
        /// Runs on a thread-pool thread. Only the Tx/Rx status request decides whether this
        /// requeues itself; the analog result does not.
        /// </summary>
        private void asyncConfigBroadcastReports(object obj)
        {
			Console.WriteLine("\tConfiguring broadcast reports");
            bool analogTxStat = false;
            bool analogRadioStat = false;
            //Issue 2189
            //Support the Radio Broadcast Status configuration for an analog channel 
            
            //opcode B2EB00 for a configuration request
            // Contant: 0: if a Configuration Request the configuration applies to the current channel
            var analogConfigRequest = new AnalogBroadcastStatusConfigRequest();
            // Target Current applies this configuration to the channel now selected, so it has to
            // be repeated after a channel change.
            analogConfigRequest.ConfigurationTargets.Add(Calviria.Services.RadioControl.AnalogBroadcastStatusConfigRequest.ConfigTarget.Current, true);
            //Check if our response is valid
            var radioAnalogResponse = safeSendAndWait<AnalogBroadcastStatusConfigReply>(analogConfigRequest, TimeSpan.FromSeconds(5));
            if (radioAnalogResponse != null) analogRadioStat = radioAnalogResponse.Success;

            var configs = new List<BroadcastStatusConfigRequest.BroadcastConfiguration>();
            // Tx and Rx status reports are both enabled in one request.
            configs.Add(new BroadcastStatusConfigRequest.BroadcastConfiguration(true, BroadcastStatusConfigRequest.BroadcastConfiguration.Target.BroadcastTxStatus));
            configs.Add(new BroadcastStatusConfigRequest.BroadcastConfiguration(true, BroadcastStatusConfigRequest.BroadcastConfiguration.Target.BroadcastRxStatus));

            var configRequest = new BroadcastStatusConfigRequest(configs);
            Log("Configure broadcast status reports..........");
            var response = safeSendAndWait<BroadcastStatusConfigReply>(configRequest, TimeSpan.FromSeconds(5));

            if (response != null)
            {
                if (response.Success)
                {
					Log("BroadcastStatusConfigRequest successful.");
                }
                else
                {
                    LogError("BroadcastStatusConfigRequest was rejected!");
                    // Requeued when rejected, and again at 308 when unanswered, so configuration
                    // repeats until the radio accepts it.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(asyncConfigBroadcastReports));
                }
                analogTxStat = response.Success;
                
            }
            else
            {
                LogError("No reply to BroadcastStatusConfigRequest!");
                // Without a session the request is not even sent; the next session configures again.
                if (socket.IsConnected())
                    ThreadPool.QueueUserWorkItem(new WaitCallback(asyncConfigBroadcastReports));
            }
        }

        /// <summary>
        /// Queued so that callers, often socket event handlers, are not blocked for the two waits
        /// of up to 5 seconds each.
        /// </summary>
        private void  ConfigureBroadcastReports()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(asyncConfigBroadcastReports));
        }

        // Save the zone and channel, looking up the corresponding alias.  Fire an event
        // so the radio manager can update audio, talkgroup access and displayed channel info.
        private void UpdateChannelInfo(ushort zone, ushort channel)
        {
            // The aliases become "" when the scan lacks the numbers. Handlers run on the caller's
            // thread, either the socket's or the scanner's.
            this.channelInfo.ChannelAlias = getChannelAlias(zone, channel);
            this.channelInfo.ZoneAlias = getZoneAlias(zone);
            this.channelInfo.Channel = channel;
            this.channelInfo.Zone = zone;

            if (ChannelChanged != null)
            {
                ChannelChanged(this);
            }
        }

        // Handles incoming HRNP messages from the radio.  Updates zone/channel info when changed,
        // or requests audio configuration be re-initialized when zone changes.
        void socket_DataReceived(ICalviriaMobileSocket socket, HRNPHeader header, object data)
        {
            if (data is ZoneAndChannelOperationReply)
            {
                var reply = data as ZoneAndChannelOperationReply;
                if (reply.ResultCode == ZoneAndChannelOperationReply.Result.Success)
                {
                    // Stops the timer's periodic read requests.
                    this.isChannelUpdated = true;
                    UpdateChannelInfo((ushort)reply.Zone, (ushort)reply.Channel);
                }
            }
            else if (data is RadioStatusReport)
            {
                var report = data as RadioStatusReport;

                switch (report.StatusCode)
                {
                    case RadioStatusConfigRequest.Status.ChannelChange:
                        // A channel-change report carries only the channel index. The zone comes
                        // from the last known state, so the report is ignored until a zone is
                        // known.
                        var zone = this.channelInfo.Zone;
                        if (zone.HasValue)
                        {
                            UpdateChannelInfo(zone.Value, report.ReportValue.ChangeIndex);
                            // The analog status configuration targets the current channel, so it
                            // is sent again for the new one.
                            ConfigureBroadcastReports();
                        }
                        break;
                    case RadioStatusConfigRequest.Status.ZoneChange:
                        // request the zone and channel the radio is now set to
                        InitializeRadioForChannelManager();
                        this.isChannelUpdated = false;
                        break;
                }
            }
        }

        // Socket connection has been made or broken.  If connected, then setup zone and channel
        // reporting from the radio.  Otherwise, clear zone and channel info, as it is no longer valid.
        void socket_ConnectionChange(ICalviriaMobileSocket connection)
        {
            if (!connection.IsConnected())
            {
                // Replaced rather than cleared, so a reader holding the old instance keeps a
                // consistent snapshot.
                channelInfo = new CurrentChannelInfo();
                this.isChannelUpdated = false;
            }
            else
            {
                InitializeRadioForChannelManager();
                ConfigureBroadcastReports();
            }
        }

        /// <summary>
        /// Returns the zone and channel currently selected on the radio.
        /// </summary>
        public ZoneAndChannelData ZoneAndChannel
        {
            get
            {
                // Returns null until both numbers are known and found in the scanned list.
                var info = this.channelInfo;
                if (info != null && info.Zone.HasValue && info.Channel.HasValue)
                {
                    var zones = GetAllZones();
                    var zone = zones.FirstOrDefault(s => s.Number == info.Zone.Value);
                    if (zone != null)
                    {
                        var channel = zone.Channels.FirstOrDefault(s => s.Number == info.Channel.Value);
                        if (channel != null)
                        {
                            return new ZoneAndChannelData(zone, channel);
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Tears down objects/resources needed for channel managenet.
        /// </summary>
        public void Dispose()
        {
            this.configTimer.Stop();
            this.configTimer.Dispose();
        }
    }
}
