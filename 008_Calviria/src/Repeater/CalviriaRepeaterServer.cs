/*
 * Builds the six network connections for one repeater (radio control, GPS, registration,
 * telemetry, text messaging and voice) from its configuration, then builds the service objects
 * that work over them. In analog mode only the radio-control and voice connections get real
 * sockets, and the other four are null connections, so the services are constructed the same way
 * in both modes. The constructor first builds the connections and then subscribes to them. From
 * then on, every state change on any connection is re-raised through ServiceConnectionChanged.
 * DisconnectOldConnections sends Close on the connections that are still connected, and Dispose
 * releases the connections before the services.
 */
using System;
using System.Net;
using Calviria.Services;
using FileLogLib;

namespace Calviria.Repeater
{
    /// <summary>
    /// Represents one repeater connection.
    /// </summary>
    public class CalviriaRepeaterServer : IDisposable
    {
        private readonly uint repeaterID;
        private readonly byte slotID;

        /// <summary>
        /// Raised with this server, the connection's service type and its connected flag whenever
        /// any of the six connections reports a state change.
        /// </summary>
        public event CalviriaRepeaterServiceConnectionChanged ServiceConnectionChanged;

        /// <summary>
        /// Assigned only in InitConnections or InitDigitalConnections; in analog mode GPS, RRS,
        /// Telemetry and TMS hold NullRepeaterConnection instances.
        /// </summary>
        private ICalviriaRepeaterServiceConnection RCPConnection;
        private ICalviriaRepeaterServiceConnection GPSConnection;
        private ICalviriaRepeaterServiceConnection RRSConnection;
        private ICalviriaRepeaterServiceConnection TelemetryConnection;
        private ICalviriaRepeaterServiceConnection TMSConnection;
        public ICalviriaRepeaterServiceConnection VoiceConnection;

        /// <summary>
        /// Created in InitConnections after the connections exist; ChannelManager, CallControl,
        /// RepeaterInfo and RadioControl all share the single RCP connection.
        /// </summary>
        public CalviriaRepeaerChannelManager ChannelManager { get; private set; }
        public CalviriaRepeaterRadioRegistrationService StatusManager { get; private set; }
        public CalviriaRepeaterTextMessageService TextMessageManager { get; private set; }
        public CalviriaRepeaterGPSService GpsService { get; private set; }
        public CalviriaRepeaterInfoManager RepeaterInfo { get; private set; }
        public CalviriaRadioControlService RadioControl { get; private set; }
        public CalviriaRepeaterCallControl CallControl { get; private set; }

        public CalviriaRepeaterServer(CalviriaRepeaterConfig config, IHSTRPSocketFactory factory, ITimeSource timeSource)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            if (factory == null)
                throw new ArgumentNullException("factory");
            if (timeSource == null)
                throw new ArgumentNullException("timeSource");

            CalviriaLogger.Debug("Repeater id = " + config.RepeaterNetworkInfo.RepeaterID + " slotId = " + config.RepeaterNetworkInfo.SlotID);
            Console.WriteLine("Repeater id = " + config.RepeaterNetworkInfo.RepeaterID + " slotId = " + config.RepeaterNetworkInfo.SlotID);
            // These fields must be set before InitConnections, because CreateConnection and the
            // CallControl constructor read repeaterID and slotID.
            this.repeaterID = config.RepeaterNetworkInfo.RepeaterID;
            this.slotID = config.RepeaterNetworkInfo.SlotID;
            InitConnections(config, factory, timeSource);
            // Must run after InitConnections, because it subscribes to all six connection fields,
            // which are null until then.
            RegisterListeners();
        }

        /// <summary>
        /// The six connections are disposed first, then the listed services built on them.
        /// </summary>
        public void Dispose()
        {
            RCPConnection.Dispose();
            GPSConnection.Dispose();
            RRSConnection.Dispose();
            TelemetryConnection.Dispose();
            TMSConnection.Dispose();
            VoiceConnection.Dispose();

            ChannelManager.Dispose();
            StatusManager.Dispose();
            GpsService.Dispose();
            RepeaterInfo.Dispose();
            RadioControl.Dispose();
            CallControl.Dispose();
        }

        /// <summary>
        /// Disconnect any connections which are still open.
        /// </summary>
        public void DisconnectOldConnections()
        {
            // Each connection goes through safeDisconnect, which catches errors from sending
            // Close, so one failed send does not stop the remaining connections from being closed.
            Log("Disconnect old connections");
            safeDisconnect(RCPConnection);
            safeDisconnect(GPSConnection);
            safeDisconnect(RRSConnection);
            safeDisconnect(TelemetryConnection);
            safeDisconnect(TMSConnection);
            safeDisconnect(VoiceConnection);
        }

        #region Internal API
        /// <summary>
        /// Sends a Close packet with no payload only if the connection reports itself connected; it
        /// does not wait for a reply. An IOException is ignored and any other exception is logged,
        /// so neither reaches the caller.
        /// </summary>
        private void safeDisconnect(ICalviriaRepeaterServiceConnection connection)
        {
            if (connection.IsConnected)
            {
                try
                {
                    connection.SendPacket(HSTRPType.Close, null);
                }
                catch (System.IO.IOException)
                {
                    // IOException doesn't mean anything is wrong;
                    // e.g. the dispatcher may have closed the connection first
                    // and we won't receive the close packet ack.
                }
                catch (Exception e)
                {
                    Log(GetType().Name + ".safeDisconnect: exception disconnecting " + connection.ServiceType + " " + e);
                }
            }
        }

        private void RegisterListeners()
        {
            // All six connections share one handler, which tells them apart by the connection
            // passed in.
            RCPConnection.ConnectionStateChanged += connection_ConnectionStateChanged;
            GPSConnection.ConnectionStateChanged += connection_ConnectionStateChanged;
            RRSConnection.ConnectionStateChanged += connection_ConnectionStateChanged;
            TelemetryConnection.ConnectionStateChanged += connection_ConnectionStateChanged;
            TMSConnection.ConnectionStateChanged += connection_ConnectionStateChanged;
            VoiceConnection.ConnectionStateChanged += connection_ConnectionStateChanged;
        }

        /// <summary>
        /// Reads IsConnected at the moment the event is forwarded, so subscribers get the
        /// connection's current state; with no subscribers nothing happens.
        /// </summary>
        private void connection_ConnectionStateChanged(ICalviriaRepeaterServiceConnection connection)
        {
            if (ServiceConnectionChanged != null)
            {
                ServiceConnectionChanged.Invoke(this, connection.ServiceType, connection.IsConnected);
            }
        }

        /// <summary>
        /// Writes each line both to the console and to the debug log.
        /// </summary>
        private void Log(string line)
        {
            Console.WriteLine(line);
            CalviriaLogger.Debug(line);
        }

        private void InitConnections(CalviriaRepeaterConfig config, IHSTRPSocketFactory factory, ITimeSource timeSource)
        {
            RepeaterNetworkInfo netConfig = config.RepeaterNetworkInfo;

            // Analog uses the analog call-control and voice ports only, while Digital takes all
            // six ports from the selected slot. Any other encoding throws before any service
            // object is created.
            switch (netConfig.Encoding)
            {
                case RepeaterNetworkInfo.SignalEncoding.Analog:
                    RCPConnection = CreateConnection(netConfig.AnalogCallControlPort, ServiceType.RadioControlProtocol, factory, timeSource);
                    GPSConnection = new NullRepeaterConnection(ServiceType.GPS);
                    RRSConnection = new NullRepeaterConnection(ServiceType.RRS);
                    TelemetryConnection = new NullRepeaterConnection(ServiceType.Telemetry);
                    TMSConnection = new NullRepeaterConnection(ServiceType.TMS);
                    VoiceConnection = CreateConnection(netConfig.AnalogVoicePort, ServiceType.Voice, factory, timeSource);
                    break;
                case RepeaterNetworkInfo.SignalEncoding.Digital:
                    InitDigitalConnections(config, factory, timeSource);
                    break;
                default:
                    throw new ArgumentException("Unrecognized signal encoding " + netConfig.Encoding);
            }
            // Derived from the repeater ID and CAI network ID; the text message service receives
            // it as the repeater's address.
            IPAddress ip = CalviriaUtil.RadioIdToIp(config.RepeaterNetworkInfo.RepeaterID, config.RepeaterNetworkInfo.RepeaterCaiNetworkId);
            ChannelManager = new CalviriaRepeaerChannelManager(RCPConnection);
            StatusManager = new CalviriaRepeaterRadioRegistrationService(RRSConnection, config.RadioRegistrationFrequency, config.RepeaterNetworkInfo.RepeaterCaiNetworkId);
            TextMessageManager = new CalviriaRepeaterTextMessageService(TMSConnection, ip);
            GpsService = new CalviriaRepeaterGPSService(GPSConnection);
            CalviriaRepeaterCallControl.SignalType signalType;
            // The default branch cannot be reached here: an unknown encoding has already thrown in
            // the first switch, so this only maps Analog or Digital to the call-control signal
            // type.
            switch (config.RepeaterNetworkInfo.Encoding)
            {
                case RepeaterNetworkInfo.SignalEncoding.Analog:
                    signalType = CalviriaRepeaterCallControl.SignalType.Analog;
                    break;
                case RepeaterNetworkInfo.SignalEncoding.Digital:
                    signalType = CalviriaRepeaterCallControl.SignalType.Digital;
                    break;
                default:
                    throw new ArgumentException("Unhandled signal type");
            }
            CallControl = new CalviriaRepeaterCallControl(repeaterID, RCPConnection, signalType);

            // Like the channel, call-control and radio-control services, these two are also built
            // over the RCP connection.
            RepeaterInfo = new CalviriaRepeaterInfoManager(config.RepeaterNetworkInfo.RepeaterCaiNetworkId, config.RepeaterNetworkInfo.RepeaterID, RCPConnection);
            RadioControl = new CalviriaRadioControlService(RCPConnection);
        }

        /// <summary>
        /// SlotTarget chooses between the two digital slot configurations; each supplies a separate
        /// port for every service, so for example Slot2 uses only DigitalSlot2's ports.
        /// </summary>
        private void InitDigitalConnections(CalviriaRepeaterConfig config, IHSTRPSocketFactory factory, ITimeSource timeSource)
        {
            RepeaterNetworkInfo netConfig = config.RepeaterNetworkInfo;

            RepeaterNetworkInfo.SlotConfig digitalSlotConfig;
            switch (netConfig.SlotTarget)
            {
                case RepeaterNetworkInfo.Slot.Slot1:
                    digitalSlotConfig = netConfig.DigitalSlot1;
                    break;
                case RepeaterNetworkInfo.Slot.Slot2:
                    digitalSlotConfig = netConfig.DigitalSlot2;
                    break;
                default:
                    throw new ArgumentException("unrecognized slot " + netConfig.SlotTarget);
            }

            RCPConnection = CreateConnection(digitalSlotConfig.CallControl, ServiceType.RadioControlProtocol, factory, timeSource);
            GPSConnection = CreateConnection(digitalSlotConfig.GPS, ServiceType.GPS, factory, timeSource);
            RRSConnection = CreateConnection(digitalSlotConfig.RRS, ServiceType.RRS, factory, timeSource);
            TelemetryConnection = CreateConnection(digitalSlotConfig.Telemetry, ServiceType.Telemetry, factory, timeSource);
            TMSConnection = CreateConnection(digitalSlotConfig.TMS, ServiceType.TMS, factory, timeSource);
            VoiceConnection = CreateConnection(digitalSlotConfig.Voice, ServiceType.Voice, factory, timeSource);
        }

        /// <summary>
        /// Asks the factory for a socket on the given port and wraps it with the time source and a
        /// ConnectionInfo holding the repeater ID, slot ID and service type; the slot ID is passed
        /// even in analog mode.
        /// </summary>
        private CalviriaRepeaterServiceConnection CreateConnection(UInt16 port, ServiceType serviceType, IHSTRPSocketFactory factory, ITimeSource timeSource)
        {
            ICalviriaRepeaterServiceSocket socket = factory.CreateSocket(port);
            CalviriaRepeaterServiceConnection ret = new CalviriaRepeaterServiceConnection(socket, timeSource,
                new CalviriaRepeaterServiceConnection.ConnectionInfo(this.repeaterID, slotID, serviceType));
            return ret;
        }
        #endregion
    }
}
