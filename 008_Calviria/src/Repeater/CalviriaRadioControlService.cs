/*
 * Wraps four radio control requests over one repeater service connection and turns incoming
 * packets into four typed ack events. Sending goes through SendLogged, so a failed send is logged
 * and dropped rather than thrown to the caller. Acks are raised to every listener whatever call
 * sent the request, so callers match them by the radio id they carry.
 */
using System;
using Calviria.Services.RadioControl;

namespace Calviria.Repeater
{
    /// <summary>
    /// Remote monitor, enable, disable and radio check of a radio through the repeater's call
    /// control: each request is sent as it is, and each ack raises its event with the radio id
    /// and result.
    /// </summary>
    public class CalviriaRadioControlService : IDisposable
    {
        public event Action<CalviriaRadioControlService, RemoteMonitorAck> RemoteMonitorAckReceived;
        public event Action<CalviriaRadioControlService, RadioEnableAck> RemoteEnableAckReceived;
        public event Action<CalviriaRadioControlService, RadioDisableAck> RemoteDisableAckReceived;
        public event Action<CalviriaRadioControlService, RadioCheckAck> RemoteRadioCheckAckReceived;

        private readonly ICalviriaRepeaterServiceConnection connection;

        public CalviriaRadioControlService(ICalviriaRepeaterServiceConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            this.connection = connection;
            connection.PacketReceived += connection_PacketReceived;
        }

        /// <summary>
        /// This reads through to the connection each time; nothing is cached.
        /// </summary>
        public bool IsConnected { get { return connection.IsConnected; } }

        /// <summary>
        /// The request methods return once the request is handed to the connection; the result
        /// arrives only later, as the matching ack event.
        /// </summary>
        public void RemoteMonitorAsync(uint radioId) { connection.SendLogged(new RemoteMonitor(radioId), this); }

        public void RemoteEnableAsync(uint radioId) { connection.SendLogged(new RadioEnable(radioId), this); }

        public void RemoteDisableAsync(uint radioId) { connection.SendLogged(new RadioDisable(radioId), this); }

        public void RemoteRadioCheck(uint radioId) { connection.SendLogged(new RadioCheck(radioId), this); }

        private void connection_PacketReceived(ICalviriaRepeaterServiceConnection sender, HSTRPPacket packet)
        {
            // Each payload is tried against all four ack types. The as casts give null for the
            // types that do not match, and Raise skips those, so at most one event fires per
            // packet.
            Raise(RemoteMonitorAckReceived, packet.Payload as RemoteMonitorAck);
            Raise(RemoteEnableAckReceived, packet.Payload as RadioEnableAck);
            Raise(RemoteDisableAckReceived, packet.Payload as RadioDisableAck);
            Raise(RemoteRadioCheckAckReceived, packet.Payload as RadioCheckAck);
        }

        private void Raise<T>(Action<CalviriaRadioControlService, T> handler, T ack) where T : class
        {
            // The handler arrives as a parameter read at call time, so an unsubscribe between this
            // check and the call cannot make it null.
            if (ack != null && handler != null)
                handler(this, ack);
        }


        public void Dispose()
        {
            // This only unsubscribes; the connection is passed in, so it is left for its creator
            // to dispose.
            connection.PacketReceived -= connection_PacketReceived;
        }
    }
}
