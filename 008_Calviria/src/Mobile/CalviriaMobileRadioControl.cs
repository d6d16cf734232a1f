/*
 * Tracks and changes a mobile radio's scan, emergency and power-level state over a radio control
 * socket, and sends remote enable, disable, monitor, alert and check commands to other radios by
 * ID. The constructor subscribes to socket data and connection events, known-channel changes and
 * report-configuration changes. Connection and channel events recompute IsConnected and raise
 * RadioConnected only when the value differs from the last one raised. Incoming RadioStatusReport
 * payloads overwrite the cached flags and raise the matching change event. Commands send a request
 * and wait for a typed reply, and Dispose removes the subscriptions.
 */
using System;
using System.Linq;
using Calviria.Services.RadioControl;

namespace Calviria.Mobile
{
    public class CalviriaMobileRadioControl : IDisposable
    {
        /// <summary>
        /// The bool passed is the combined IsConnected value after the change, not the raw socket
        /// state.
        /// </summary>
        public event Action<CalviriaMobileRadioControl, bool> RadioConnected;
        public event Action<CalviriaMobileRadioControl> ScanModeChanged;
        public event Action<CalviriaMobileRadioControl> PowerLevelChanged;
        public event Action<CalviriaMobileRadioControl> EmergencyChanged;

        public enum CalviriaRadioPowerLevel
        {
            High,
            Low
        }

        private readonly ICalviriaMobileSocket rcpSocket;
        private readonly CalviriaMobileReportConfigurator radioReportConfigurator;
        private readonly CalviriaMobileChannelManager channelManager;
        /// <summary>
        /// Cached scan and emergency flags both start false; they change on incoming status reports
        /// or on a Set call whose reply reports success.
        /// </summary>
        private bool isScanEnabled;
        private bool isEmergencyEnabled;
        /// <summary>
        /// Starts High and changes only on H_LPowerLevelChange status reports; SetRadioPowerLevel
        /// sends a request but does not write it.
        /// </summary>
        public CalviriaRadioPowerLevel powerLevel;
        /// <summary>
        /// Reply timeout for SetScanEnabled and SetEmergencyEnabled; calls through safeSendAndWait
        /// without a time span wait 3 seconds instead.
        /// </summary>
        private TimeSpan waitTime = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Holds the last value raised through RadioConnected; because it starts false, an initial
        /// disconnected state raises nothing.
        /// </summary>
        private bool wasConnected = false;

        public CalviriaMobileRadioControl(ICalviriaMobileSocket rcpSocket, CalviriaMobileChannelManager channelManager)
        {
            if (rcpSocket == null)
                throw new ArgumentNullException("socket");
            if (channelManager == null)
                throw new ArgumentNullException("channelManager");
            this.channelManager = channelManager;
            isScanEnabled = false;
            powerLevel = CalviriaRadioPowerLevel.High;

            this.rcpSocket = rcpSocket;
            // The configurator is created and owned here and is disposed in Dispose.
            radioReportConfigurator = new CalviriaMobileReportConfigurator(this.rcpSocket);

            // Each of these four subscriptions is removed in Dispose; while they stand, the
            // socket, channel manager and configurator hold references to this instance and call
            // into it.
            this.rcpSocket.DataReceived += socket_DataReceived;
            this.rcpSocket.ConnectionChange += rcpSocket_ConnectionChange;
            this.channelManager.KnownChannelsChanged += channelManager_KnownChannelsChanged;
            radioReportConfigurator.ReportConfigurationChanged += radioReportConfigurator_ReportConfigurationChanged;
        }

        private void radioReportConfigurator_ReportConfigurationChanged(CalviriaMobileReportConfigurator obj)
        {
            Log("Radio report configuration change: reportsConfigured=" + obj.AreReportsConfigured);
        }

        private void channelManager_KnownChannelsChanged(CalviriaMobileChannelManager manager)
        {
            Log("Known channels changed: numZones=" + manager.GetAllZones().Count());
            // Zone count is part of IsConnected, so a channel change can flip the combined state
            // even while the socket stays up.
            OnRadioConnected(IsConnected);
        }

        private void rcpSocket_ConnectionChange(ICalviriaMobileSocket connection)
        {
            Log("Socket connection changed: connected=" + connection.IsConnected());
            OnRadioConnected(IsConnected);
        }

        public bool IsConnected
        {
            // For example, a connected socket with zero zones known gives false, because both
            // conditions must hold.
            get { return rcpSocket.IsConnected() && channelManager.GetAllZones().Count() > 0; }
        }

        private void OnRadioConnected(bool connected)
        {
            // Raises only on a transition, so repeated notifications with an unchanged state are
            // dropped.
            if (wasConnected == connected) return;
            Log(GetType().Name + ".IsConnected"
                    + " rcpSocket=" + rcpSocket.IsConnected()
                    + " numZones=" + channelManager.GetAllZones().Count());
            if (RadioConnected != null)
            {
                RadioConnected(this, connected);
            }
            wasConnected = connected;
        }

        private void Log(string msg)
        {
            CalviriaLogger.Debug(msg);
            // Also echoes the message to the console in green, then restores the previous
            // foreground colour.
            var oldColour = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(msg);
            Console.ForegroundColor = oldColour;
        }

        private void socket_DataReceived(ICalviriaMobileSocket socket, HRNPHeader header, object data)
        {
            // Only RadioStatusReport payloads are handled here; every other payload type is
            // ignored.
            switch (data)
            {
                case RadioStatusReport _:
                    //Handles radioStatusReport replies
                    var report = data as RadioStatusReport;
                    HandleStatusReport(report);
                    break;
            }
        }

        private void HandleStatusReport(RadioStatusReport report)
        {
            // Status codes other than these three leave all cached state unchanged and raise
            // nothing.
            switch (report.StatusCode)
            {
                case RadioStatusConfigRequest.Status.ScanOnOffForChannel:
                    isScanEnabled = report.ReportValue.ScanOn;
                    // The change event fires after each report, even when the reported value
                    // equals the cached one.
                    OnScanModeChanged();
                    break;
                case RadioStatusConfigRequest.Status.EmergencyOnOffForChannel:
                    isEmergencyEnabled = report.ReportValue.EmergencyOn;
                    OnEmergencyChanged();
                    break;
                case RadioStatusConfigRequest.Status.H_LPowerLevelChange:
                    powerLevel = report.ReportValue.HighPower ? CalviriaRadioPowerLevel.High : CalviriaRadioPowerLevel.Low;
                    OnPowerLevelChanged();
                    break;
            }
        }

        protected void OnEmergencyChanged()
        {
            if (EmergencyChanged != null)
            {
                EmergencyChanged(this);
            }
        }

        protected void OnPowerLevelChanged()
        {
            if (PowerLevelChanged != null)
            {
                PowerLevelChanged(this);
            }
        }

        protected void OnScanModeChanged()
        {
            if (ScanModeChanged != null)
            {
                ScanModeChanged(this);
            }
        }

        public CalviriaRadioPowerLevel GetPowerLevel()
        {
            return powerLevel;
        }

        public bool SetScanEnabled(bool enable)
        {
            var s = new FunctionEnableDisable(FunctionEnableDisable.FuncTarget.Scan, enable);
            // Unlike safeSendAndWait, this calls the socket directly, so there is no connectivity
            // check and an exception from the send reaches the caller.
            var answer = rcpSocket.SendAndWaitForReply<FunctionEnableDisableReply>(s, waitTime);
            // A null reply or Success false returns false and leaves isScanEnabled as it was; on
            // success no ScanModeChanged event is raised either.
            if (answer != null && answer.Success)
            {
                isScanEnabled = enable;
                return true;
            }

            return false;
        }

        public bool IsScanEnabled()
        {
            return isScanEnabled;
        }

        public bool SetEmergencyEnabled(bool enable)
        {
            var s = new FunctionEnableDisable(FunctionEnableDisable.FuncTarget.Emergency, enable);
            var answer = rcpSocket.SendAndWaitForReply<FunctionEnableDisableReply>(s, waitTime);
            if (answer != null && answer.Success)
            {
                isEmergencyEnabled = enable;
                return true;
            }
            return false;
        }

        public bool RebootRadio()
        {
            // Returns true without checking any result from the reboot.
            rcpSocket.Reboot();
            return true;
        }

        public bool IsEmergencyEnabled()
        {
            return isEmergencyEnabled;
        }
        
        public CalviriaRadioPowerLevel GetRadioPowerLevel()
        {
            return powerLevel;
        }

        public bool SetRadioPowerLevel(CalviriaRadioPowerLevel level)
        {
            // If the cached level already equals the requested one, returns true without sending
            // anything.
            if (powerLevel != level)
            {
                // Simulates a press of the PowerLevelUp button; the same press is sent whichever
                // level was requested.
                var rcpCommand = new ButtonAndKeyboardOperationRequest(ButtonAndKeyboardOperationRequest.Button.PowerLevelUp,
                    ButtonAndKeyboardOperationRequest.ButtonOperation.Press);

                // The predicate accepts only a reply echoing Press and PowerLevelUp, so other
                // button replies are skipped; the wait uses the 3-second default.
                var result = safeSendAndWait<ButtonAndKeyboardOperationReply>(rcpCommand, reply =>
                         reply.ButtonOp == ButtonAndKeyboardOperationRequest.ButtonOperation.Press
                        && reply.Button == ButtonAndKeyboardOperationRequest.Button.PowerLevelUp);

                // A null result gives false; this covers a disconnected socket, an IOException or
                // a null reply from the socket.
                if (result != null)
                    return result.Result;
                return false;
            }
            else {
                return true;
            }
        }
        
        /// <summary>
        /// Accepts any reply of type T by passing an always-true predicate.
        /// </summary>
        private T safeSendAndWait<T>(object payload, TimeSpan waitTime)
        {
            return safeSendAndWait<T>(payload, _ => true, waitTime);
        }
        private T safeSendAndWait<T>(object payload, IsDesiredReply<T> replyCheck)
        {
            return safeSendAndWait(payload, replyCheck, TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Returns default(T), which is null for reference replies, when the socket reports
        /// disconnected or the send throws IOException; any other exception propagates to the
        /// caller.
        /// </summary>
        private T safeSendAndWait<T>(object payload, IsDesiredReply<T> replyCheck, TimeSpan waitTime)
        {
            if (rcpSocket.IsConnected())
            {
                try
                {
                    return rcpSocket.SendAndWaitForReply<T>(payload, waitTime, replyCheck);
                }
                catch (System.IO.IOException)
                {
                }
            }

            return default(T);
        }
        
        /// <summary>
        /// The radio enters the connected state. The radio is then in the same state as if the user powered on with the menu configured as connected at power on.
        /// </summary>
        /// <param name="radioId"></param>
        /// <returns></returns>
        public bool RemoteEnable(uint radioId)
        {
            var enableRequest = new RadioEnable(radioId);
            // Matching the ack's RadioId to the requested ID makes the wait ignore acks for other
            // radios.
            var enableResult = safeSendAndWait<RadioEnableAck>(enableRequest,
                enableAck => enableAck.RadioId == radioId);

            // A null reply gives false; a non-OK result code is logged and also gives false, so
            // only RCPResultCode.OK yields true.
            if (enableResult != null)
            {
                if (enableResult.Result != RCPResultCode.OK)
                    Log(GetType().Name + ".RemoteEnable: failed. reason=" + enableResult.Result);
                return enableResult.Result == RCPResultCode.OK;
            }
            return false;
        }

        /// <summary>
        /// The radio exits from connected state, and enter offline state.
        /// The radio is then in the same state as if the user powered off while set with the menu configured as connected at power on.
        /// </summary>
        /// <param name="radioId"></param>
        /// <returns></returns>
        public bool RemoteDisable(uint radioId)
        {
            var disableRequest = new RadioDisable(radioId);
            // Same request-and-ack pattern as RemoteEnable, with the ack matched on RadioId.
            var disableResult = safeSendAndWait<RadioDisableAck>(disableRequest,
                disableAck => disableAck.RadioId == radioId);

            if (disableResult != null)
            {
                if (disableResult.Result != RCPResultCode.OK)
                    Log(GetType().Name + ".RemoteDisable: failed. reason=" + disableResult.Result);
                return disableResult.Result == RCPResultCode.OK;
            }
            return false;
        }

        public bool RemoteMonitor(uint radioId)
        {
            var request = new RemoteMonitor(radioId);
            var reply = safeSendAndWait<RemoteMonitorAck>(request, ack => ack.RadioId == radioId);
            if (reply != null)
            {
                if (reply.Result != RCPResultCode.OK)
                    Log(GetType().Name + ".RemoteMonitor: failed. reason=" + reply.Result);
                return reply.Result == RCPResultCode.OK;
            }
            return false;
        }

        public bool SendAlertCall(uint radioid)
        {
            var request = new AlertCall(radioid);
            var reply = safeSendAndWait<AlertCallAck>(request, alertReply => alertReply.RadioId == radioid);
            if (reply != null)
            {
                // Returns true on OK before logging, so only a non-OK reply reaches the log line;
                // a null reply returns false without logging.
                if (reply.Result == RCPResultCode.OK)
                    return true;
                Log(GetType().Name + ".SendCallAlert: failed. reason=" + reply.Result);
            }
            return false;
        }

        public bool RemoteRadioCheck(uint radioId)
        {
            var request = new RadioCheck(radioId);
            var reply = safeSendAndWait<RadioCheckAck>(request, ack => ack.RadioId == radioId);
            if (reply != null)
            {
                if (reply.Result == RCPResultCode.OK)
                    return true;
                Log(GetType().Name + ".RemoteRadioCheck: failed. reasion=" + reply.Result);
            }
            return false;
        }

        /// <summary>
        /// Removes every handler added in the constructor, then disposes the configurator; the
        /// socket and channel manager, which were passed in, are not disposed.
        /// </summary>
        public void Dispose()
        {
            rcpSocket.DataReceived -= socket_DataReceived;
            rcpSocket.ConnectionChange -= rcpSocket_ConnectionChange;
            radioReportConfigurator.ReportConfigurationChanged -= radioReportConfigurator_ReportConfigurationChanged;
            channelManager.KnownChannelsChanged -= channelManager_KnownChannelsChanged;
            radioReportConfigurator.Dispose();
        }
    }
}
