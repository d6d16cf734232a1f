/*
 * Sends PTT key and dekey requests over the HRNP socket and keeps CurrentCallInfo up to date from
 * the radio's broadcasts. RequestToPTT first sends a CallRequest and presses PTT only once the
 * radio accepts it, while PressPTT and DekeyCall send the button operation alone and return the
 * radio's result. Every Tx or Rx status broadcast replaces CurrentCallInfo and raises
 * CallInfoChanged on the thread that delivered it.
 */
using System;
using System.IO;
using Calviria.Services.RadioControl;

namespace Calviria.Mobile
{
    /// <summary>
    /// Keys and dekeys the radio (a call request, then the PTT button) and follows its call from
    /// the Tx and Rx status broadcasts: voice is Started (sending) or Receiving, hang time is
    /// FinalReleased, and the end of the call NotInCall.
    /// </summary>
    public class CalviriaMobileCallManager : IDisposable
    {
        public enum CallStatus { Started, Receiving, NotInCall, FinalReleased }

        /// <summary>
        /// An immutable snapshot: Update swaps in a new one, so a reader never sees fields mixed
        /// from two broadcasts.
        /// </summary>
        public class CallInfo
        {
            public CallStatus CallStatus { get; private set; }
            public CallType CallType { get; private set; }
            public uint SrcId { get; private set; }
            public uint DstId { get; private set; }

            public CallInfo(CallStatus status, CallType callType, uint srcId, uint dstId)
            {
                CallStatus = status;
                CallType = callType;
                SrcId = srcId;
                DstId = dstId;
            }
        }

        public static readonly TimeSpan ReplyWait = TimeSpan.FromSeconds(3);

        public event CallInfoChanged CallInfoChanged;

        private readonly ICalviriaMobileSocket socket;

        public CallInfo CurrentCallInfo { get; private set; }

        public CalviriaMobileCallManager(ICalviriaMobileSocket socket)
        {
            if (socket == null) throw new ArgumentNullException("socket");

            this.socket = socket;
            // Until a broadcast arrives, the call is NotInCall with both IDs 0.
            CurrentCallInfo = new CallInfo(CallStatus.NotInCall, CallType.Group, 0, 0);
            socket.DataReceived += socket_DataReceived;
        }

        /// <summary>
        /// Keys the radio's own selected call.
        /// </summary>
        public bool PressPTT()
        {
            return Button(ButtonAndKeyboardOperationRequest.ButtonOperation.Press);
        }

        public bool RequestToPTT(CallType callType, uint targetId)
        {
            CallReply reply;
            try
            {
                // The socket throws IOException when no session is open, and it returns null when
                // no CallReply comes within ReplyWait.
                reply = socket.SendAndWaitForReply<CallReply>(new CallRequest(callType, targetId), ReplyWait);
            }
            catch (IOException)
            {
                return false;
            }
            // Short-circuit evaluation: a refused or missing reply returns false without keying.
            return reply != null && reply.Success && PressPTT();
        }

        public bool DekeyCall()
        {
            return Button(ButtonAndKeyboardOperationRequest.ButtonOperation.Release);
        }

        private bool Button(ButtonAndKeyboardOperationRequest.ButtonOperation operation)
        {
            try
            {
                // The predicate accepts only a reply for the PTT button with this same operation,
                // so a late reply to a press is not taken as the answer to a release.
                var reply = socket.SendAndWaitForReply<ButtonAndKeyboardOperationReply>(new ButtonAndKeyboardOperationRequest(ButtonAndKeyboardOperationRequest.Button.PTT, operation), ReplyWait,
                    r => r.Button == ButtonAndKeyboardOperationRequest.Button.PTT && r.ButtonOp == operation);
                return reply != null && reply.Result;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private void socket_DataReceived(ICalviriaMobileSocket sender, HRNPHeader header, object data)
        {
            var tx = data as BroadcastTxStatus;
            var rx = data as BroadcastRxStatus;
            // VoiceTx maps to Started, HangTime to FinalReleased, and any other Tx state to
            // NotInCall; payloads that are neither broadcast are ignored.
            if (tx != null)
                Update(tx.Status == BroadcastTxStatus.Process.VoiceTx ? CallStatus.Started : tx.Status == BroadcastTxStatus.Process.HangTime ? CallStatus.FinalReleased : CallStatus.NotInCall,
                    tx.CallType, tx.RadioSenderID, tx.RadioTargetID);
            else if (rx != null)
                Update(rx.Status == BroadcastRxStatus.Process.VoiceRx ? CallStatus.Receiving : rx.Status == BroadcastRxStatus.Process.HangTime ? CallStatus.FinalReleased : CallStatus.NotInCall,
                    rx.CallType, rx.RadioSenderID, rx.RadioTargetID);
        }

        private void Update(CallStatus status, CallType callType, uint srcId, uint dstId)
        {
            CurrentCallInfo = new CallInfo(status, callType, srcId, dstId);
            // The event is raised on every broadcast, even when the status has not changed.
            if (CallInfoChanged != null)
                CallInfoChanged(this);
        }

        public void Dispose()
        {
            // Only unsubscribes; the socket stays open.
            socket.DataReceived -= socket_DataReceived;
        }
    }
}
