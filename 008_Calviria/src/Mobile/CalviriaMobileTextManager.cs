/*
 * Private and group texts go out as payloads on the HRNP socket. Incoming data from both the HRNP
 * socket and the receive-only text socket goes through Received. Each private send registers a
 * one-shot timer in unacked, keyed by its sequence number. An ack, the timer firing or a failed
 * send removes that entry through Forget, and only an ack or timer that removes it first reports
 * through Acked. Radio IDs are turned into IP addresses using the configured network ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Calviria.Services.TextMessaging;

namespace Calviria.Mobile
{
    /// <summary>
    /// Texts through the mobile radio. They are sent in the HRNP session, numbered 1-250 in
    /// turn; texts and acks come back in the session or on the radio's text port. A private text
    /// not acked within AckWait is reported as timed out, and so is a negative ack. A private text
    /// received is acked back through the radio.
    /// </summary>
    public class CalviriaMobileTextManager : IDisposable
    {
        public static readonly TimeSpan AckWait = TimeSpan.FromSeconds(10);

        public event ReceivePrivateTextAck ReceivePrivateTextAck;
        public event ReceivedPrivateText ReceivedPrivateText;
        public event ReceivedGroupText ReceivedGroupText;

        private readonly ICalviriaMobileSocket socket;
        private readonly IReceiveOnlyMobileSocket tmsSocket;
        private readonly MobileServerConfig config;
        /// <summary>
        /// Holds one timer per private text not yet reported; the dictionary also serves as the
        /// lock for sequence.
        /// </summary>
        private readonly Dictionary<uint, Timer> unacked = new Dictionary<uint, Timer>();
        private uint sequence;

        public CalviriaMobileTextManager(ICalviriaMobileSocket socket, IReceiveOnlyMobileSocket tmsSocket, MobileServerConfig config)
        {
            if (socket == null) throw new ArgumentNullException("socket");
            if (tmsSocket == null) throw new ArgumentNullException("tmsSocket");
            if (config == null) throw new ArgumentNullException("config");

            this.socket = socket;
            this.tmsSocket = tmsSocket;
            this.config = config;
            socket.DataReceived += socket_DataReceived;
            tmsSocket.DataReceived += tmsSocket_DataReceived;
        }

        private IPAddress Ip(uint radioId)
        {
            return CalviriaUtil.RadioIdToIp(radioId, config.CaiNetworkId);
        }

        private uint NextSequence()
        {
            // Cycles through 1 to 250: 0 gives 1, 249 gives 250, and 250 gives 1 again.
            lock (unacked)
                return sequence = sequence % 250 + 1;
        }

        public bool SendPrivateTextAsync(uint radioId, string text, out uint sequenceId)
        {
            sequenceId = NextSequence();
            var destination = Ip(radioId);
            uint id = sequenceId;
            lock (unacked)
                unacked[id] = new Timer(_ => Acked(id, destination, false), null, AckWait, System.Threading.Timeout.InfiniteTimeSpan);
            try
            {
                // The source address comes from this radio's own ID in the config.
                socket.Send(new PrivateMessageTransmission(id, destination, Ip(config.MobileRadioId), text));
                return true;
            }
            catch (IOException ex)
            {
                CalviriaLogger.Error("CalviriaMobileTextManager: " + ex.Message);
                // A failed send drops the pending entry without raising ReceivePrivateTextAck; the
                // false return is the only report.
                Forget(id);
                return false;
            }
        }

        public void SendGroupTextAsync(uint groupId, string text)
        {
            try
            {
                // Group texts use the same sequence counter but are not tracked for acks.
                socket.Send(new GroupMessageTransmission(NextSequence(), groupId, Ip(config.MobileRadioId), text));
            }
            catch (IOException ex)
            {
                CalviriaLogger.Error("CalviriaMobileTextManager: " + ex.Message);
            }
        }

        private void socket_DataReceived(ICalviriaMobileSocket sender, HRNPHeader header, object data)
        {
            Received(data);
        }

        private void tmsSocket_DataReceived(IReceiveOnlyMobileSocket sender, object data)
        {
            Received(data);
        }

        private void Received(object data)
        {
            var ack = data as PrivateMessageAck;
            var text = data as PrivateMessageTransmission;
            var group = data as GroupMessageTransmission;
            if (ack != null)
            {
                // Matched by sequence number alone; any result other than OK reports a failure.
                Acked(ack.SequenceId, ack.SourceIp, ack.ResultCode == TmsResultCode.OK);
            }
            else if (text != null)
            {
                try
                {
                    // The ack goes back through the HRNP session even when the text came on the
                    // text port, and the text is raised even if the ack cannot be sent.
                    socket.Send(new PrivateMessageAck(text.SequenceId, text.SourceIp, text.DestinationIp, TmsResultCode.OK));
                }
                catch (IOException ex)
                {
                    CalviriaLogger.Error("CalviriaMobileTextManager: text not acked, " + ex.Message);
                }
                if (ReceivedPrivateText != null)
                    ReceivedPrivateText(text.SourceIp, text.TextMessage);
            }
            else if (group != null && ReceivedGroupText != null)
            {
                ReceivedGroupText(group.SourceIp, group.GroupId, group.TextMessage);
            }
        }

        /// <summary>
        /// Reports a pending text once: acked, refused or timed out.
        /// </summary>
        private void Acked(uint id, IPAddress radio, bool delivered)
        {
            // Forget succeeds once per entry, so an ack at 9.9 s and the timer at 10 s give a
            // single report; the first argument is true for a failure.
            if (Forget(id) && ReceivePrivateTextAck != null)
                ReceivePrivateTextAck(!delivered, radio, id);
        }

        private bool Forget(uint id)
        {
            Timer timer;
            lock (unacked)
            {
                if (!unacked.TryGetValue(id, out timer))
                    return false;
                unacked.Remove(id);
            }
            // Disposed outside the lock; a timer callback already running then finds no entry and
            // reports nothing.
            timer.Dispose();
            return true;
        }

        public void Dispose()
        {
            socket.DataReceived -= socket_DataReceived;
            tmsSocket.DataReceived -= tmsSocket_DataReceived;
            // Pending texts are dropped without any report.
            lock (unacked)
            {
                foreach (var timer in unacked.Values)
                    timer.Dispose();
                unacked.Clear();
            }
        }
    }
}
