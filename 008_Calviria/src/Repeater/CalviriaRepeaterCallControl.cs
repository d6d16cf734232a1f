/*
 * Tracks a repeater's call state and lets callers key, dekey and send alerts over a repeater
 * service connection. A one-second timer keeps sending a broadcast-status configuration request
 * that matches the signal type until a config reply reports success. A disconnect clears that
 * flag, so later ticks configure the repeater again. Incoming Tx, Rx and analog status broadcasts
 * are mapped onto the four RadioStatus values, stored in CurrentCallInfo and raised through
 * RepeaterCallStatus. Keying, dekeying and alerts each use a small disposable helper that
 * subscribes to PacketReceived, sends one request and blocks the caller for up to three seconds
 * waiting for the reply.
 */
using Calviria.Services.RadioControl;
using System;
using System.Timers;
using System.Threading;
namespace Calviria.Repeater
{
    /// <summary>
    /// Signature of RepeaterCallStatus; OnRepeaterCallStatusUpdate raises it with the same ids,
    /// status and call type it has just stored in CurrentCallInfo.
    /// </summary>
    public delegate void RepeaterCallStatusHandler(uint srcId, uint dstId, CalviriaRepeaterCallControl.RadioStatus status, CallType callType);

    /// <summary>
    /// Class to control Repeater Call.
    /// Use Send....() method in order to make a call,
    /// and RepeaterCallStatus event to get result and status.
    /// </summary>
    public class CalviriaRepeaterCallControl : IDisposable
    {
        /// <summary>
        /// Snapshot of the last known call. The ids and call type are fixed at construction, and
        /// only RadioStatus can change in place. A null CallType marks "no call yet", as set by the
        /// constructor and by a successful dekey.
        /// </summary>
        public class CallInfo
        {
            public uint SrcId { get; private set; }
            public uint DstId { get; private set; }
            public CallType? CallType { get; private set; }
            public RadioStatus RadioStatus { get; set; }
            public CallInfo(uint srcId, uint dstId, CallType? callType, RadioStatus status)
            {
                SrcId = srcId;
                DstId = dstId;
                CallType = callType;
                RadioStatus = status;
            }
        }

        /// <summary>
        /// Status reported to subscribers; rcpConnection_PacketReceived maps each repeater process
        /// code onto one of these four values.
        /// </summary>
        public enum RadioStatus
        {
            /// <summary>
            /// When radio is tx and have already got reply to tx
            /// </summary>
            Tx,
            /// <summary>
            /// When radio tx has come
            /// </summary>
            Rx,
            /// <summary>
            /// When tx is over and waiting new tx
            /// </summary>
            HangTime,
            /// <summary>
            /// When radio tx is done
            /// </summary>
            Idle,
        }

        /// <summary>
        /// Event when Tx Rx status has changed
        /// </summary>
        public event RepeaterCallStatusHandler RepeaterCallStatus;

        /// <summary>
        /// Device type of repeater
        /// </summary>
        public enum SignalType
        {
            /// <summary>
            /// Analog Signal
            /// </summary>
            Analog,

            /// <summary>
            /// Digital Signal
            /// </summary>
            Digital,
        }

        /// <summary>
        /// Shared with the helper requesters, which add and remove their own PacketReceived
        /// handlers on this same connection.
        /// </summary>
        private readonly ICalviriaRepeaterServiceConnection rcpConnection;
        /// <summary>
        /// Keeps firing after configuration succeeds; the Elapsed handler then does nothing until
        /// isConfigured is cleared again.
        /// </summary>
        private readonly System.Timers.Timer configTimer;
        private readonly uint repeaterId;
        /// <summary>
        /// Set to true only by a successful digital or analog config reply and set back to false on
        /// disconnect. It is read by the timer callback to decide whether to resend configuration.
        /// </summary>
        private bool isConfigured;
        /// <summary>
        /// Chooses which configuration request SendConfigurationMessages builds.
        /// </summary>
        private readonly SignalType RepeaterSignalType;
        /// <summary>
        /// Replaced with a new object on each status update. The Tx branch compares against the
        /// previous value to detect a change of call endpoints.
        /// </summary>
        private CallInfo _currentCallInfo;
        /// <summary>
        /// Initialize repeater control object
        /// </summary>
        /// <param name="rcpConnection">Repeater connection object</param>
        public CalviriaRepeaterCallControl(uint repeaterId, ICalviriaRepeaterServiceConnection rcpConnection, SignalType type)
        {
            // Checked before anything subscribes to the connection, so a null argument fails
            // before any handler is attached.
            if (rcpConnection == null)
                throw new ArgumentNullException("rcpConnection");

            this.repeaterId = repeaterId;
            this.rcpConnection = rcpConnection;
            this.RepeaterSignalType = type;

            // Both handlers are attached before the timer starts, so a config reply that arrives
            // right after the first tick is not missed.
            this.rcpConnection.ConnectionStateChanged += new ConnectionStateChangedHandler(rcpConnection_ConnectionStateChanged);
            this.rcpConnection.PacketReceived += new PacketReceivedHandler(rcpConnection_PacketReceived);

            // Interval of 1000 ms. A System.Timers.Timer repeats by default and raises Elapsed on
            // a thread-pool thread, not on the caller's thread.
            configTimer = new System.Timers.Timer(1000);
            configTimer.Elapsed += new ElapsedEventHandler(configurationInitTimer_Elapsed);

            // Starting at Idle with a null call type keeps the HangTime-to-Idle check in the Tx
            // branch from firing before any call has been seen.
            CurrentCallInfo = new CallInfo(0, 0, null, RadioStatus.Idle);

            configTimer.Start();
        }

        /// <summary>
        /// Only a lost connection is handled. After a reconnect the still-running timer notices
        /// isConfigured is false and sends configuration again.
        /// </summary>
        private void rcpConnection_ConnectionStateChanged(ICalviriaRepeaterServiceConnection connection)
        {
            if (!connection.IsConnected)
            {
                isConfigured = false;
            }
        }

        /// <summary>
        /// Timer callback which send configuration request to repeater until configuration is done.
        /// </summary>
        private void configurationInitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Resends on every tick, once a second, until a successful config reply sets
            // isConfigured.
            if (!isConfigured)
            {
                SendConfigurationMessages();
            }
        }

        /// <summary>
        /// Picks the config request that matches the repeater's signal type. Digital asks for both
        /// repeater Tx status and Rx status broadcasts. A send failure is only logged, and the next
        /// tick tries again.
        /// </summary>
        private void SendConfigurationMessages()
        {
            // Stays null only if the switch throws, so SendPacket always gets a built request.
            object configMessage = null;
            switch (this.RepeaterSignalType)
            {
                case SignalType.Digital:
                    // Digital repeaters need two subscriptions: repeater Tx status, handled as
                    // RepeaterBroadcastTxStatus, and Rx status, handled as BroadcastRxStatus.
                    configMessage = new BroadcastStatusConfigRequest(new[]{
                        new BroadcastStatusConfigRequest.BroadcastConfiguration(
                            true, BroadcastStatusConfigRequest.BroadcastConfiguration.Target.RepeaterBroadcastTxStatus
                        ),
                        new BroadcastStatusConfigRequest.BroadcastConfiguration(
                            true, BroadcastStatusConfigRequest.BroadcastConfiguration.Target.BroadcastRxStatus
                        )
                    });
                    break;
                case SignalType.Analog:
                    // Analog configuration takes no arguments; its reply arrives as
                    // AnalogBroadcastStatusConfigReply.
                    configMessage = new AnalogBroadcastStatusConfigRequest();
                    break;
                default:
                    // Reached only for an enum value outside Analog and Digital, for example a
                    // cast integer.
                    throw new ArgumentException("Unhandled signal type : " + this.RepeaterSignalType);
            }

            try
            {
                // Only the send is inside the try; building the request above can still throw for
                // an unknown signal type.
                rcpConnection.SendPacket(HSTRPType.None, configMessage);
            }catch(Exception ex)
            {
                error(GetType().Name + ".SendConfigMessages, error : "+ex);
            }
        }

        /// <summary>
        /// Dispatches on the payload's runtime type. Unknown payloads, including the replies
        /// consumed by the helper requesters, fall through with no effect, since every handler on
        /// the connection sees every packet.
        /// </summary>
        private void rcpConnection_PacketReceived(ICalviriaRepeaterServiceConnection connection, HSTRPPacket packet)
        {
            object obj = packet.Payload;

            if (obj is RepeaterBroadcastTxStatus)
            {
                #region Tx, Rx Report From Repeater
                var statusChange = obj as RepeaterBroadcastTxStatus;
                log("CalviriaRepeaterCallControl: Tx status changed: status=" + statusChange.Status + ", src="+statusChange.SenderId+", dst="+statusChange.TargetId+", calltype="+statusChange.CallType);

                // Tx status broadcasts with a service type other than voice are logged above but
                // change no state and raise no event.
                if (statusChange.ServiceType == RepeaterBroadcastTxStatus.ServiceTypeCode.Voice)
                {
                    // Statuses not listed in the switch below keep this Rx default.
                    var newStatus = RadioStatus.Rx;

                    // Saves and restores the console colour so only this line is printed in green.
                    var oldColor = Console.ForegroundColor;
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine(statusChange.Status+" src=" + statusChange.SenderId + " dst=" + statusChange.TargetId + " calltype="+statusChange.CallType);
                    Console.ForegroundColor = oldColor;

                    switch (statusChange.Status)
                    {
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalCallHangTime:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterIPCallHangTime:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterChannelHangTime:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterSleep:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterRemotePTTTTxEnd:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterRemotePTTTOTx:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalPTTTxEnd:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalPTTTOT:
                            newStatus = RadioStatus.Idle;
                            break;

                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterRemotePTTHangTime:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalPTTHangTime:
                            newStatus = RadioStatus.HangTime;
                            break;

                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterRemotePTTTTx:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterRemotePTTWaitACK:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalPTTTx:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalPTTWaitACK:
                            newStatus = RadioStatus.Tx;
                            break;

                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalRepeating:
                        case RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterIPRepeating:
                            newStatus = RadioStatus.Rx;
                            break;
                    }

                    Console.WriteLine(statusChange.Status+" "+statusChange.SenderId + " ----> " + statusChange.TargetId + " "+CurrentCallInfo.CallType);
                    // Closes a call whose hang time was interrupted by a different call. For
                    // example, if the current state is HangTime for A→B and a broadcast arrives
                    // for C→B, subscribers first get Idle for A→B and then the new status for C→B.
                    // If the same A→B pair resumes, no Idle is sent.
                    if (CurrentCallInfo.RadioStatus == RadioStatus.HangTime && CurrentCallInfo.CallType != null && (CurrentCallInfo.SrcId != statusChange.SenderId || CurrentCallInfo.DstId != statusChange.TargetId))
                    {
                        var lastCallType = CurrentCallInfo.CallType.Value;
                        OnRepeaterCallStatusUpdate(CurrentCallInfo.SrcId, CurrentCallInfo.DstId, RadioStatus.Idle, lastCallType);
                    }
                    // Also replaces CurrentCallInfo, so the next broadcast is compared against
                    // this call.
                    OnRepeaterCallStatusUpdate(statusChange.SenderId, statusChange.TargetId, newStatus, statusChange.CallType);
                }
                #endregion
            }
            else if (obj is BroadcastRxStatus)
            {
                #region Rx Status From Repeater
                var statusChange = obj as BroadcastRxStatus;
                log("CalviriaRepeaterCallControl: Rx status changed: status=" + statusChange.Status + ", src=" + statusChange.RadioSenderID + ", dst=" + statusChange.RadioTargetID+", calltype="+statusChange.CallType);

                // Statuses not listed in the switch below keep this Rx default.
                RadioStatus newStatus = RadioStatus.Rx;
                switch (statusChange.Status)
                {
                    case BroadcastRxStatus.Process.CallEnd:
                        newStatus = RadioStatus.Idle;
                        break;

                    case BroadcastRxStatus.Process.HangTime:
                        newStatus = RadioStatus.HangTime;
                        break;

                    case BroadcastRxStatus.Process.VoiceRx:
                        newStatus = RadioStatus.Rx;
                        break;

                    case BroadcastRxStatus.Process.Unavailable:
                        newStatus = RadioStatus.Idle;
                        break;
                }
                // Unlike the Tx branch, there is no service-type filter and no Idle emission for a
                // previous call here.
                CallType callType = statusChange.CallType;

                // Writes into the existing CallInfo object before OnRepeaterCallStatusUpdate
                // replaces it. Any caller still holding the old reference sees the new status.
                CurrentCallInfo.RadioStatus = newStatus;
                OnRepeaterCallStatusUpdate(statusChange.RadioSenderID, statusChange.RadioTargetID, newStatus, callType);
                #endregion
            }
            else if (obj is AnalogBroadcastTxRxStatus)
            {
                #region Analog Status From Repeater
                AnalogBroadcastTxRxStatus statusChange = obj as AnalogBroadcastTxRxStatus;

                // Only a failed call carries a reason, so the reason is logged just in that case.
                if (statusChange.Status == AnalogBroadcastTxRxStatus.Process.CallFail)
                {
                    log("CalviriaRepeaterCallControl: Analog call status changed: status=" + statusChange.Status + ", ReasonForFailure=" + statusChange.ReasonForCallFail);
                }
                else
                {
                    log("CalviriaRepeaterCallControl: Analog call status changed: status=" + statusChange.Status);
                }

                // Statuses not listed in the switch below keep this Rx default.
                RadioStatus newStatus = RadioStatus.Rx;
                switch (statusChange.Status)
                {
                    case AnalogBroadcastTxRxStatus.Process.VoiceRx:
                        newStatus = RadioStatus.Rx;
                        break;

                    case AnalogBroadcastTxRxStatus.Process.VoiceTx:
                        newStatus = RadioStatus.Tx;
                        break;

                    case AnalogBroadcastTxRxStatus.Process.CallFail:
                        log("Call failed : reason = " + statusChange.ReasonForCallFail);
                        newStatus = RadioStatus.Idle;
                        break;

                    case AnalogBroadcastTxRxStatus.Process.CallEnd:
                    case AnalogBroadcastTxRxStatus.Process.TOT:
                        newStatus = RadioStatus.Idle;
                        break;
                }

                CurrentCallInfo.RadioStatus = newStatus;
                // Analog status carries no ids, so subscribers always get source 0, destination 0
                // and a Group call type.
                OnRepeaterCallStatusUpdate(0, 0, newStatus, CallType.Group);
                #endregion
            }
            else if (obj is BroadcastStatusConfigReply)
            {
                var configReply = obj as BroadcastStatusConfigReply;

                // Success stops the timer's resends. On failure the flag stays false, so the next
                // tick, about a second later, tries again.
                if (configReply.Success)
                {
                    isConfigured = true;
                    log("CalviriaRepeaterCallControl: Digital Tx/Rx report config SUCCESS");
                }
                else
                {
                    error("CalviriaRepeaterCallControl: Digital Tx/Rx report config FAILED");
                }
            }
            else if (obj is AnalogBroadcastStatusConfigReply)
            {
                var configReply = obj as AnalogBroadcastStatusConfigReply;

                // Handled the same way as the digital reply: success ends the resends, and failure
                // leaves the timer retrying.
                if (configReply.Success)
                {
                    isConfigured = true;
                    log("CalviriaRepeaterCallControl: Analog Tx/Rx report config SUCCESS");
                }
                else
                {
                    error("CalviriaRepeaterCallControl: Analog Tx/Rx report config FAILED");
                }
            }
        }

        /// <summary>
        /// Stores the new state before invoking handlers, so a subscriber reading CurrentCallInfo
        /// inside the callback already sees this update. It is protected so subclasses can raise
        /// updates too.
        /// </summary>
        protected void OnRepeaterCallStatusUpdate(uint srcId, uint dstId, RadioStatus status, CallType callType)
        {
            CurrentCallInfo = new CallInfo(srcId, dstId, callType, status);
            if (RepeaterCallStatus != null)
            {
                RepeaterCallStatus(srcId, dstId, status, callType);
            }
        }

        private void error(string msg)
        {
            CalviriaLogger.Error(msg);
        }

        private void log(string msg)
        {
            CalviriaLogger.Debug(msg);
        }

        /// <summary>
        /// Request to dekey, ready for next event
        /// </summary>
        /// <returns></returns>
        public bool RequestToDekey()
        {
            // Sends a PTT release and blocks for up to three seconds. On success it resets
            // CurrentCallInfo to Idle with zero ids and a null call type, without raising
            // RepeaterCallStatus. On failure or timeout the call info is left unchanged.
            var success = false;
            
            using (var releasePTT = new ButtonOperationRequester(rcpConnection, ButtonAndKeyboardOperationRequest.Button.PTT, ButtonAndKeyboardOperationRequest.ButtonOperation.Release))
            {
                success = releasePTT.SendButtonOperationRequest();
                log(GetType().Name + ".RequestToDekey: success=" + success );
            }
            // Reset current call info
            if(success)
            {
                CurrentCallInfo = new CallInfo(0, 0, null, RadioStatus.Idle);
            }
            return success;
        }

        /// <summary>
        /// Request to Key for specified {id}.
        /// {id} can be radioid for group id, alias id for private call id
        /// </summary>
        /// <returns>true when call success</returns>
        public bool RequestToKey(uint radioId, CallType callType)
        {
            // Works in two steps: a call request for the id, then a PTT press. Each step waits up
            // to three seconds, so a slow repeater can block the caller for about six seconds.
            log(GetType().Name + ".RequestToKey: type=" + callType + " id=" + radioId);
            var callSuccess = false;
            var walkieTalkieOpSuccess = false;
            // The requester is disposed before the PTT step, so its handler no longer reacts to
            // later CallReply packets.
            using (var group = new CallRequester(callType, radioId, rcpConnection))
            {
                callSuccess = group.SendRequest();
                log(GetType().Name + ".RequestToKey: CallRequest, type=" + callType + ", id=" + radioId + ", result=" + callSuccess);
            }

            // If the call request fails or times out, PTT is never pressed and the method returns
            // false.
            if (callSuccess)
            {
                using (var pressedPTT = new ButtonOperationRequester(rcpConnection, ButtonAndKeyboardOperationRequest.Button.PTT, ButtonAndKeyboardOperationRequest.ButtonOperation.Press))
                {
                    walkieTalkieOpSuccess = pressedPTT.SendButtonOperationRequest();
                    log(GetType().Name + ".RequestToKey: ButtonOpRequest, type=" + callType + ", id=" + radioId + ", pressedPTTSuccess=" + walkieTalkieOpSuccess);
                }

                if (walkieTalkieOpSuccess)
                {
                    // Records the repeater as the source and the requested id as the destination,
                    // in Tx. No RepeaterCallStatus event is raised for this; subscribers learn of
                    // the call from the repeater's own broadcasts.
                    CurrentCallInfo = new CallInfo(repeaterId, radioId, callType, RadioStatus.Tx);
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Readable by callers but replaced only inside this class. Status handlers may replace it
        /// from the connection's thread while a caller reads it.
        /// </summary>
        public CallInfo CurrentCallInfo
        {
            get { return this._currentCallInfo; }
            private set { this._currentCallInfo = value; }
        }

        /// <summary>
        /// Whenever the alert is successfully sent, the call return AlertAckReply
        /// </summary>
        /// <param name="radioId">Target to alert</param>
        /// <returns>Sending success</returns>
        public bool SendAlertCall(UInt32 radioId)
        {
            using (var alert = new AlertSender(rcpConnection, radioId))
            {
                var sent = alert.SendAlert();
                log(GetType().Name + ".SendAlertCall: success=" + sent);
                return sent;
            }
        }

        public void Dispose()
        {
            // Disposing the timer stops further configuration attempts; after that, incoming
            // packets no longer reach this object's status handler.
            configTimer.Dispose();
            rcpConnection.PacketReceived -= new PacketReceivedHandler(rcpConnection_PacketReceived);
        }

        /// <summary>
        /// One-shot helper used inside a using block. Its handler is attached in the constructor
        /// and removed in Dispose. The first AlertCallAck seen on the connection during that window
        /// decides the result.
        /// </summary>
        private class AlertSender : IDisposable
        {
            readonly ICalviriaRepeaterServiceConnection connection;
            readonly TimeSpan WaitTime = TimeSpan.FromSeconds(3);
            readonly AutoResetEvent resetEvent;
            private readonly uint id;

            public bool AlertSuccess { get; private set; }

            public AlertSender(ICalviriaRepeaterServiceConnection connection, uint id)
            {
                if (connection == null)
                    throw new ArgumentNullException("connection");

                this.connection = connection;
                this.id = id;
                // Subscribed before the request is sent in SendAlert, so an ack that arrives
                // quickly is still caught.
                this.connection.PacketReceived += new PacketReceivedHandler(connection_PacketReceived);
                this.resetEvent = new AutoResetEvent(false);
                this.AlertSuccess = false;
            }

            void connection_PacketReceived(ICalviriaRepeaterServiceConnection connection, HSTRPPacket packet)
            {
                var payload = packet.Payload;
                if (payload is AlertCallAck)
                {
                    var ack = (AlertCallAck)payload;
                    // A result other than OK counts as failure; either way the waiting sender is
                    // released.
                    if (ack.Result == RCPResultCode.OK)
                    {
                        AlertSuccess = true;
                    }
                    else
                    {
                        AlertSuccess = false;
                    }
                    // Wakes the thread blocked in SendAlert.
                    resetEvent.Set();
                }
            }

            public bool SendAlert()
            {
                if (connection.IsConnected)
                {
                    try
                    {
                        connection.SendPacket(HSTRPType.None, new AlertCall(this.id));
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    // Wait until reply came
                    resetEvent.WaitOne(WaitTime);

                    return AlertSuccess;
                }
                return false;
            }

            public void Dispose()
            {
                // Detaches the handler before disposing the wait handle, so a late ack is no
                // longer handled by this instance.
                this.connection.PacketReceived -= connection_PacketReceived;
                this.resetEvent.Dispose();
            }
        }

        /// <summary>
        /// One-shot helper for a single button action. It accepts only a reply whose button and
        /// operation both match the request, so replies for other buttons are ignored.
        /// </summary>
        private class ButtonOperationRequester : IDisposable
        {
            readonly ICalviriaRepeaterServiceConnection connection;
            readonly AutoResetEvent buttonOpReplySignal;
            readonly TimeSpan buttonOpWaitTime;
            readonly ButtonAndKeyboardOperationRequest.Button button;
            readonly ButtonAndKeyboardOperationRequest.ButtonOperation buttonOperation;

            public bool OperationSuccess
            {
                get;
                private set;
            }

            public ButtonOperationRequester(ICalviriaRepeaterServiceConnection connection, ButtonAndKeyboardOperationRequest.Button button, ButtonAndKeyboardOperationRequest.ButtonOperation buttonOperation)
            {
                if (connection == null)
                    throw new ArgumentNullException("connection");

                this.connection = connection;
                this.button = button;
                this.buttonOperation = buttonOperation;

                this.connection.PacketReceived += connection_PacketReceived;
                this.buttonOpWaitTime = TimeSpan.FromSeconds(3);
                this.buttonOpReplySignal = new AutoResetEvent(false);
            }

            void connection_PacketReceived(ICalviriaRepeaterServiceConnection connection, HSTRPPacket packet)
            {
                object obj = packet.Payload;

                if (obj is ButtonAndKeyboardOperationReply)
                {
                    var reply = obj as ButtonAndKeyboardOperationReply;
                    // For example, a reply for a PTT Press does not complete a requester waiting
                    // on a PTT Release.
                    if (reply.Button == button && reply.ButtonOp == buttonOperation)
                    {
                        // The repeater's own result flag is taken as the outcome.
                        this.OperationSuccess = reply.Result;
                        buttonOpReplySignal.Set();
                    }
                }
            }

            public bool SendButtonOperationRequest()
            {
                if (connection.IsConnected)
                {
                    ButtonAndKeyboardOperationRequest request = new ButtonAndKeyboardOperationRequest(button, buttonOperation);
                    try
                    {
                        connection.SendPacket(HSTRPType.None, request);
                    }
                    catch (Exception ex)
                    {
                        CalviriaLogger.Error(""+ex);
                        return false;
                    }

                    // On timeout OperationSuccess is still its default false, because it is
                    // written only by a matching reply.
                    buttonOpReplySignal.WaitOne(buttonOpWaitTime);

                    return this.OperationSuccess;
                }
                else
                {
                    return false;
                }
            }

            public void Dispose()
            {
                // Removes the handler first, then frees the wait handle.
                this.connection.PacketReceived -= connection_PacketReceived;
                this.buttonOpReplySignal.Dispose();
            }
        }


        /// <summary>
        /// One-shot helper that sends one CallRequest and waits for a CallReply. Any CallReply on
        /// the connection completes the wait.
        /// </summary>
        private class CallRequester : IDisposable
        {
            private CallRequest lastRequest;
            readonly TimeSpan callReplyWaitTime;
            readonly AutoResetEvent callReplySignal;
            readonly ICalviriaRepeaterServiceConnection connection;
            readonly CallType callType;
            readonly uint radioid;

            public bool CallReplySuccess
            {
                get;
                private set;
            }

            public CallRequester(CallType callType, uint radioid, ICalviriaRepeaterServiceConnection connection)
            {
                if (connection == null)
                    throw new ArgumentNullException("connection");

                this.callType = callType;
                this.radioid = radioid;
                this.CallReplySuccess = false;
                this.callReplyWaitTime = TimeSpan.FromSeconds(3);
                this.callReplySignal = new AutoResetEvent(false);
                this.connection = connection;

                this.connection.PacketReceived += connection_PacketReceived;
            }

            void connection_PacketReceived(ICalviriaRepeaterServiceConnection connection, HSTRPPacket packet)
            {
                var obj = packet.Payload;

                if (obj is CallReply)
                {
                    var reply = obj as CallReply;
                    CallReplySuccess = reply.Success;
                    callReplySignal.Set();
                }
            }

            public bool SendRequest()
            {
                if (connection.IsConnected)
                {
                    CallRequest request = new CallRequest(callType, radioid);
                    lastRequest = request;
                    // Cleared before sending, so a timeout returns false.
                    CallReplySuccess = false;

                    try
                    {
                        connection.SendPacket(HSTRPType.None, request);
                    }
                    catch (Exception ex)
                    {
                        // A send failure returns false at once without waiting for a reply.
                        CalviriaLogger.Error("CalviriaRepeaterCallControl.SendRequest: "+ex);
                        return false;
                    }

                    // Waits at most three seconds; the result is whatever the reply handler last
                    // wrote, or false if nothing came.
                    callReplySignal.WaitOne(callReplyWaitTime);

                    return CallReplySuccess;
                }
                else
                {
                    return false;
                }
            }

            public void Dispose()
            {
                // Removes the handler first, then frees the wait handle.
                this.connection.PacketReceived -= connection_PacketReceived;
                this.callReplySignal.Dispose();
            }
        }
    }
}
