/*
 * Runs the receiving side of one HSTRP link over a socket abstraction, with one lock on the
 * unacked table guarding the peer, the sequence counters and the connected flag. Incoming packets
 * pass through socket_PacketReceived: it decides the reply and the new state under the lock, then
 * sends the reply, applies the state and raises the event outside it. Outgoing data gets a
 * sequence number in SendPacket and waits in the unacked table. A 250 ms timer resends what is
 * due, drops what has used up its sends, and ends the connection after silence. SetConnected is
 * the one place the flag changes and ConnectionStateChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Calviria.Repeater
{
    /// <summary>
    /// One HSTRP connection on one service port. The repeater opens it: its Connect is acked
    /// (or rejected when its RepeaterId or SlotId option names another repeater or slot) and its
    /// endpoint becomes the peer. Every data packet and heartbeat is acked with its sequence
    /// number; a data packet repeated with the same number is acked again but raised once. Data
    /// sent from here is sent again every RetransmitInterval until acked, at most MaxSends times.
    /// Nothing heard for Timeout (the repeater sends a heartbeat every 2 s), or a Close, ends the
    /// connection until the repeater connects again. These timings are not in the code; the
    /// repeater stand-in keeps them.
    /// </summary>
    public class CalviriaRepeaterServiceConnection : ICalviriaRepeaterServiceConnection
    {
        /// <summary>
        /// These are the repeater, slot and service this connection accepts; a Connect's options
        /// are checked against the first two.
        /// </summary>
        public class ConnectionInfo
        {
            public uint RepeaterId { get; private set; }
            public byte SlotId { get; private set; }
            public ServiceType ServiceType { get; private set; }

            public ConnectionInfo(uint repeaterId, byte slotId, ServiceType serviceType)
            {
                RepeaterId = repeaterId;
                SlotId = slotId;
                ServiceType = serviceType;
            }
        }

        /// <summary>
        /// With the repeater's heartbeat every 2 s, about three missed heartbeats end the
        /// connection.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(6);
        public static readonly TimeSpan RetransmitInterval = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// This count includes the first send. A packet goes out at 0, about 500 and about 1000 ms,
        /// and is dropped at the first tick about 1500 ms after the first send if it is still
        /// unacked.
        /// </summary>
        public const int MaxSends = 3;

        public event AudioReceivedHandler AudioReceived;
        public event PacketReceivedHandler PacketReceived;
        public event ConnectionStateChangedHandler ConnectionStateChanged;

        private class Unacked
        {
            public HSTRPPacket Packet;
            public DateTime SentAt;
            public int Sends;
        }

        private readonly ICalviriaRepeaterServiceSocket socket;
        private readonly ITimeSource timeSource;
        private readonly ConnectionInfo info;
        private readonly Timer timer;
        /// <summary>
        /// The table is keyed by sequence number, and it is also the lock object for all mutable
        /// state in this class.
        /// </summary>
        private readonly Dictionary<ushort, Unacked> unacked = new Dictionary<ushort, Unacked>();
        /// <summary>
        /// This is the endpoint from the last accepted Connect. It is null while not connected, and
        /// SendPacket refuses to send then.
        /// </summary>
        private IPEndPoint peer;
        private DateTime lastReceived;
        private ushort nextSequence;
        /// <summary>
        /// It is an int so that -1 can mean no data packet seen yet, a value no ushort sequence
        /// number takes.
        /// </summary>
        private int lastDataSequence = -1;

        public CalviriaRepeaterServiceConnection(ICalviriaRepeaterServiceSocket socket, ITimeSource timeSource, ConnectionInfo info)
        {
            if (socket == null) throw new ArgumentNullException("socket");
            if (timeSource == null) throw new ArgumentNullException("timeSource");
            if (info == null) throw new ArgumentNullException("info");

            this.socket = socket;
            this.timeSource = timeSource;
            this.info = info;
            socket.PacketReceived += socket_PacketReceived;
            socket.AudioReceived += socket_AudioReceived;
            // The timer ticks every 250 ms, half the retransmit interval, so a due resend goes out
            // roughly 500 to 750 ms after the last send.
            timer = new Timer(timer_Tick, null, 250, 250);
        }

        public ServiceType ServiceType { get { return info.ServiceType; } }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Voice goes out as raw audio with no sequence number or resending. Every other packet
        /// takes the next sequence number, and only type None is kept for resending. The method
        /// throws IOException while there is no peer.
        /// </summary>
        public void SendPacket(HSTRPType type, object packet)
        {
            IPEndPoint to;
            HSTRPPacket hstrp = null;
            // The peer is read under the lock and the send happens after it, so a slow send does
            // not hold up incoming packets.
            lock (unacked)
            {
                to = peer;
                if (to == null)
                    throw new IOException(info.ServiceType + " connection is not open");
                if (!(packet is VoicePacket))
                {
                    hstrp = new HSTRPPacket(new HSTRPHeader(type, nextSequence++), packet);
                    // Control types such as Close use a sequence number but are sent only once.
                    if (type == HSTRPType.None)
                        unacked[hstrp.Header.SequenceNumber] = new Unacked { Packet = hstrp, SentAt = timeSource.Now, Sends = 1 };
                }
            }
            if (hstrp == null)
                socket.SendAudioTo((VoicePacket)packet, to);
            else
                socket.SendTo(hstrp, to);
            // Sending Close ends the connection here at once, without waiting for an ack.
            if (type == HSTRPType.Close)
                SetConnected(false);
        }

        private void socket_PacketReceived(ICalviriaRepeaterServiceSocket sender, HSTRPPacket packet, IPEndPoint endpoint)
        {
            var header = packet.Header;
            var reply = HSTRPType.Ack;
            bool raise = false, connected;
            lock (unacked)
            {
                connected = IsConnected;
                // Type is tested as flags, with Connect first, so a valid Connect from a new
                // endpoint replaces the current peer.
                if ((header.Type & HSTRPType.Connect) != 0)
                {
                    if (!IsOption(header, HSTRPHeaderOption.RepeaterId, info.RepeaterId) || !IsOption(header, HSTRPHeaderOption.SlotId, info.SlotId))
                    {
                        // A rejected Connect leaves the peer and connection state as they were,
                        // and only the Reject goes back.
                        reply = HSTRPType.Reject;
                    }
                    else
                    {
                        peer = endpoint;
                        // An accepted Connect starts clean, dropping pending resends and the
                        // duplicate filter from any earlier session.
                        unacked.Clear();
                        lastDataSequence = -1;
                        connected = true;
                    }
                }
                else if (peer == null || !peer.Equals(endpoint))
                {
                    // Any packet other than a Connect is ignored without a reply when it does not
                    // come from the current peer.
                    return;
                }
                else if ((header.Type & HSTRPType.Close) != 0)
                {
                    // A Close is still acked below, and SetConnected(false) then clears the peer.
                    connected = false;
                }
                else if ((header.Type & HSTRPType.Ack) != 0)
                {
                    unacked.Remove(header.SequenceNumber);
                    // Acks are never acked back.
                    reply = HSTRPType.None;
                }
                else if (header.Type == HSTRPType.None)
                {
                    // Only type None with a payload is raised. Only the previous number is
                    // remembered: 5, 5 raises once, while 5, 6, 5 raises three times; every copy
                    // is still acked.
                    raise = packet.Payload != null && header.SequenceNumber != lastDataSequence;
                    lastDataSequence = header.SequenceNumber;
                }
                // Every packet that gets this far resets the silence clock, a rejected Connect
                // included.
                lastReceived = timeSource.Now;
            }
            // Every packet except an ack gets a reply carrying its own sequence number: Ack
            // normally, Reject for a refused Connect.
            if (reply != HSTRPType.None)
                socket.SendTo(new HSTRPPacket(new HSTRPHeader(reply, header.SequenceNumber), null), endpoint);
            // This is called even when nothing changed; SetConnected returns early in that case.
            SetConnected(connected);
            if (raise && PacketReceived != null)
                PacketReceived(this, packet);
        }

        /// <summary>
        /// A missing option names no other repeater or slot; a present one must match.
        /// </summary>
        private static bool IsOption(HSTRPHeader header, HSTRPHeaderOption option, uint expected)
        {
            byte[] value;
            // A missing option counts as a match.
            if (!header.Options.TryGetValue(option, out value))
                return true;
            uint actual = 0;
            // The option bytes are read big-endian, so bytes 00 00 01 2C give 300 and an empty
            // value gives 0.
            foreach (var b in value)
                actual = actual << 8 | b;
            return actual == expected;
        }

        private void socket_AudioReceived(ICalviriaRepeaterServiceSocket sender, byte[] audio, IPEndPoint endpoint)
        {
            // Audio is dropped while not connected.
            if (IsConnected && AudioReceived != null)
                AudioReceived(this, audio);
        }

        private void timer_Tick(object state)
        {
            var resend = new List<HSTRPPacket>();
            IPEndPoint to;
            bool connected;
            lock (unacked)
            {
                var now = timeSource.Now;
                to = peer;
                // The connection stays up only while the last packet is at most Timeout old: last
                // heard at 10.0 s, a tick at 16.2 s ends it.
                connected = IsConnected && now - lastReceived <= Timeout;
                // The loop walks a copy so that entries can be removed inside it.
                foreach (var entry in new List<KeyValuePair<ushort, Unacked>>(unacked))
                {
                    if (now - entry.Value.SentAt < RetransmitInterval)
                        continue;
                    if (entry.Value.Sends >= MaxSends)
                    {
                        // A packet that used up its sends is dropped without ending the
                        // connection; only silence or a Close does that.
                        unacked.Remove(entry.Key);
                        CalviriaLogger.Debug(info.ServiceType + ": packet " + entry.Key + " was never acked");
                        continue;
                    }
                    entry.Value.Sends++;
                    entry.Value.SentAt = now;
                    resend.Add(entry.Value.Packet);
                }
            }
            // Resends run outside the lock; a failure is logged so the timer callback does not
            // throw.
            try
            {
                foreach (var packet in resend)
                    socket.SendTo(packet, to);
            }
            catch (Exception ex)
            {
                CalviriaLogger.Error(info.ServiceType + ": resending failed, " + ex.Message);
            }
            // The timeout decision is applied after the resends.
            SetConnected(connected);
        }

        private void SetConnected(bool connected)
        {
            lock (unacked)
            {
                if (IsConnected == connected)
                    return;
                IsConnected = connected;
                if (!connected)
                {
                    // Losing the connection forgets the peer and all pending resends, so
                    // SendPacket throws until the repeater connects again.
                    peer = null;
                    unacked.Clear();
                }
            }
            CalviriaLogger.Debug(info.ServiceType + " connection " + (connected ? "opened" : "closed"));
            // The event is raised after the lock is released; the info and channel managers send
            // requests from this event as soon as the connection opens.
            if (ConnectionStateChanged != null)
                ConnectionStateChanged(this);
        }

        public void Dispose()
        {
            // The timer is stopped and the handlers removed before the socket is disposed; this
            // connection owns the socket.
            timer.Dispose();
            socket.PacketReceived -= socket_PacketReceived;
            socket.AudioReceived -= socket_AudioReceived;
            socket.Dispose();
        }
    }

    /// <summary>
    /// Stands for a service the repeater does not offer (analog has only call control and
    /// voice): never connected, raises nothing, and refuses to send.
    /// </summary>
    public class NullRepeaterConnection : ICalviriaRepeaterServiceConnection
    {
        /// <summary>
        /// Subscriptions are accepted and discarded, since nothing is ever raised.
        /// </summary>
        public event AudioReceivedHandler AudioReceived { add { } remove { } }
        public event PacketReceivedHandler PacketReceived { add { } remove { } }
        public event ConnectionStateChangedHandler ConnectionStateChanged { add { } remove { } }

        public NullRepeaterConnection(ServiceType serviceType)
        {
            ServiceType = serviceType;
        }

        public ServiceType ServiceType { get; private set; }

        public bool IsConnected { get { return false; } }

        public void SendPacket(HSTRPType type, object packet)
        {
            // It throws as a closed connection does, so callers that use SendLogged only log it.
            throw new IOException(ServiceType + " is not offered by an analog repeater");
        }

        public void Dispose() { }
    }

    /// <summary>
    /// How the repeater services send: a message that cannot go is logged under the service's
    /// name and dropped.
    /// </summary>
    public static class RepeaterServiceSending
    {
        /// <summary>
        /// This is the send path for each repeater service. A failure, such as the IOException for
        /// a connection that is not open, is logged with the service's type name and not rethrown,
        /// so the caller gets no sign that the send failed.
        /// </summary>
        public static void SendLogged(this ICalviriaRepeaterServiceConnection connection, object message, object service)
        {
            try
            {
                connection.SendPacket(HSTRPType.None, message);
            }
            catch (Exception ex)
            {
                CalviriaLogger.Error(service.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
