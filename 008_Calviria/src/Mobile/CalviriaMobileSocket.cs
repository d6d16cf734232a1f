/*
 * A 250 ms timer drives the session: it sends Connect while there is no session, sends an empty
 * Data as keep-alive, and ends the session when the radio has gone quiet. The UDP receive handler
 * parses each datagram from the radio, refreshes lastHeard, acks Data, follows Accept and Close,
 * and raises DataReceived for new non-empty Data. SendAndWaitForReply pairs a Send with a
 * temporary DataReceived handler. The counters and timestamps these threads share are guarded by
 * sync.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Calviria.Mobile
{
    /// <summary>
    /// The HRNP session with one radio over UDP. Until the radio accepts, a Connect goes every
    /// second; once accepted, every Data packet from the radio is acked with its packet number
    /// (a repeat is acked again but raised once), and an empty Data packet goes whenever nothing
    /// was sent for KeepAlive, so the radio's acks show it is there. Nothing heard for Timeout, a
    /// Close from the radio, or Reboot (which closes the session, on which the radio restarts)
    /// ends the session until the radio accepts again. These timings are not in the code; the
    /// radio stand-in keeps them.
    /// </summary>
    public class CalviriaMobileSocket : ICalviriaMobileSocket
    {
        /// <summary>
        /// With the 250 ms tick, a session ends 6 to 6.25 s after the last datagram; any parsed
        /// datagram from the radio, acks included, resets the clock.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(6);
        public static readonly TimeSpan KeepAlive = TimeSpan.FromSeconds(2);

        public event MobileConnectChangedHandler ConnectionChange;
        public event MobileDataReceived DataReceived;

        private readonly IUDPSocket socket;
        private readonly IPEndPoint radio;
        private readonly HRNPPacketSerializer serializer = new HRNPPacketSerializer();
        private readonly Timer timer;
        private readonly object sync = new object();
        private bool connected;
        /// <summary>
        /// Both start at DateTime.MinValue, so the first tick sends Connect at once.
        /// </summary>
        private DateTime lastHeard, lastSent;
        private ushort packetNumber;
        /// <summary>
        /// -1 matches no ushort, so the first Data of a session, even one numbered 0, is never
        /// taken for a repeat.
        /// </summary>
        private int lastData = -1;

        public CalviriaMobileSocket(IUDPSocket socket, IPEndPoint radio)
        {
            if (socket == null) throw new ArgumentNullException("socket");
            if (radio == null) throw new ArgumentNullException("radio");

            this.socket = socket;
            this.radio = radio;
            socket.DataReceived += socket_DataReceived;
            timer = new Timer(timer_Tick, null, 0, 250);
        }

        public bool IsConnected()
        {
            return connected;
        }

        public ushort Send(object payload)
        {
            if (!connected)
                throw new IOException("no HRNP session with " + radio);
            // Throws IOException when no session is open; the managers catch it.
            return SendPacket(HRNPOpCode.Data, payload);
        }

        public void Reboot()
        {
            if (connected)
                SendPacket(HRNPOpCode.Close, null);
            // The session ends locally at once; a tick sends Connect again one second after the
            // last send.
            SetConnected(false);
        }

        public T SendAndWaitForReply<T>(object payload, TimeSpan waitTime)
        {
            return SendAndWaitForReply<T>(payload, waitTime, reply => true);
        }

        /// <summary>
        /// default(T) when no reply of type T that the predicate accepts came within waitTime.
        /// </summary>
        public T SendAndWaitForReply<T>(object payload, TimeSpan waitTime, IsDesiredReply<T> desired)
        {
            T answer = default(T);
            using (var replied = new ManualResetEvent(false))
            {
                MobileDataReceived handler = (s, header, data) =>
                {
                    if (data is T && desired((T)data))
                    {
                        answer = (T)data;
                        replied.Set();
                    }
                };
                // Subscribed before Send, so a reply that arrives before WaitOne still sets the
                // event and is not missed.
                DataReceived += handler;
                try
                {
                    Send(payload);
                    replied.WaitOne(waitTime);
                }
                finally
                {
                    // Removed in finally, so a Send that throws leaves no handler attached; on a
                    // timeout the answer stays default(T), which is null for a reply class.
                    DataReceived -= handler;
                }
            }
            return answer;
        }

        private ushort SendPacket(HRNPOpCode opCode, object payload)
        {
            ushort number;
            lock (sync)
            {
                // Numbers are taken under the lock so concurrent senders never share one; the
                // datagram goes out after the lock is released.
                number = packetNumber++;
                lastSent = DateTime.UtcNow;
            }
            Transmit(opCode, number, payload);
            return number;
        }

        private void Transmit(HRNPOpCode opCode, ushort number, object payload)
        {
            var data = serializer.Serialize(0, opCode, HRNPHeader.UnassignedSourceID, number, payload);
            socket.SendTo(data, 0, data.Length, radio);
        }

        private void socket_DataReceived(byte[] data, IPEndPoint from)
        {
            if (!radio.Equals(from))
                return;
            HRNPHeader header;
            object payload;
            try
            {
                header = serializer.Unserialize(data, out payload);
            }
            catch (Exception ex)
            {
                CalviriaLogger.Debug("CalviriaMobileSocket: dropped a datagram, " + ex.Message);
                return;
            }
            bool raise = false;
            lock (sync)
            {
                lastHeard = DateTime.UtcNow;
                if (header.OpCode == HRNPOpCode.Data && connected)
                {
                    // Only non-empty Data within a session is raised, and only when its number
                    // differs from the previous one. Data #5 received twice is acked both times
                    // but raised once, while #5, #6, #5 raises #5 again.
                    raise = payload != null && header.PacketNumber != lastData;
                    lastData = header.PacketNumber;
                }
            }
            switch (header.OpCode)
            {
                case HRNPOpCode.Accept:
                    SetConnected(true);
                    break;
                case HRNPOpCode.Reject:
                    CalviriaLogger.Error("CalviriaMobileSocket: " + radio + " rejected the session");
                    break;
                case HRNPOpCode.Close:
                    // The CloseAck echoes the radio's packet number.
                    Transmit(HRNPOpCode.CloseAck, header.PacketNumber, null);
                    SetConnected(false);
                    break;
                case HRNPOpCode.Data:
                    // Data that arrives before the session is accepted gets no ack.
                    if (connected)
                        Transmit(HRNPOpCode.DataAck, header.PacketNumber, null);
                    break;
            }
            // Raised after the ack and outside the lock, so other threads can send while handlers
            // run.
            if (raise && DataReceived != null)
                DataReceived(this, header, payload);
        }

        private void timer_Tick(object state)
        {
            try
            {
                var now = DateTime.UtcNow;
                // The checks run in order: timeout first; then, with no session, Connect once a
                // second has passed since the last send; then an empty Data after KeepAlive idle.
                // A last send at t=0 gives a keep-alive on the first tick at or after t=2 s.
                if (connected && now - lastHeard > Timeout)
                    SetConnected(false);
                else if (!connected && now - lastSent >= TimeSpan.FromSeconds(1))
                    SendPacket(HRNPOpCode.Connect, null);
                else if (connected && now - lastSent >= KeepAlive)
                    SendPacket(HRNPOpCode.Data, null);
            }
            catch (Exception ex)
            {
                // Caught because an unhandled exception on a timer thread would end the process.
                CalviriaLogger.Error("CalviriaMobileSocket: " + ex.Message);
            }
        }

        private void SetConnected(bool value)
        {
            lock (sync)
            {
                if (connected == value)
                    return;
                connected = value;
                // Resetting the repeat check lets a new session start from any packet number.
                lastData = -1;
            }
            CalviriaLogger.Debug("HRNP session with " + radio + (value ? " accepted" : " ended"));
            if (ConnectionChange != null)
                ConnectionChange(this);
        }

        public void Dispose()
        {
            // The timer is stopped first, so no Connect or keep-alive goes out on a closed socket.
            timer.Dispose();
            socket.DataReceived -= socket_DataReceived;
            socket.Close();
        }
    }
}
