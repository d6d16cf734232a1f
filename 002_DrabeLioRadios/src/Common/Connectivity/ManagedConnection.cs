/*
 * Wraps an inner connection, re-raises its events with this wrapper as sender, and watches for
 * inactivity with a one-shot ten-second timer. Open and each Send that gets a valid response
 * restart the timer and report a connected state. When the timer fires, the heartbeat packet goes
 * out through Send: a valid reply restarts the timer that way, while a null or invalid one reports
 * a disconnect and rearms the timer to try again ten seconds later. Subclasses decide what a valid
 * response is, how replies are logged and how a failed send is marked. pulse_lock keeps rearming
 * the timer and disposal from overlapping.
 */
using System;
using System.Threading;

using ValneTia.Logging;

namespace DrabeLio.Radios.Common.Connectivity
{
    public abstract class ManagedConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType> : IConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType>, IDisposable
        where TRxPacketType : class
        where TTxPacketType : class
        where TTxResponsePacketType : class
    {
        #region Public Members
        /// <summary>
        /// Each public event mirrors the same-named event of the inner connection through the
        /// private handlers below.
        /// </summary>
        public event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ConnectedChangedHandler ConnectedChanged;
        public event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.PacketDataSentHandler DataSent;
        public event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.PacketDataReceivedHandler DataReceived;
        public event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler ByteDataReceived;
        public event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler ByteDataSent;
        public event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler DataErrorOccurred;
        public event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler DataParseErrorOccurred;
        #endregion

        #region Constructor
        /// <summary>
        /// Subscribes to every inner event before anything can be sent, and creates the timer
        /// disarmed; it only starts counting once Open or a valid Send arms it.
        /// </summary>
        public ManagedConnection(IConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType> conn)
        {
            this.conn = conn;
            this.conn.ConnectedChanged += conn_ConnectedChanged;
            this.conn.DataSent += conn_DataSent;
            this.conn.DataReceived += conn_DataReceived;
            this.conn.ByteDataSent += conn_ByteDataSent;
            this.conn.ByteDataReceived += ManagedConnection_ByteDataReceived;
            this.conn.DataErrorOccurred += ManagedConnection_DataErrorOccurred;
            this.conn.DataParseErrorOccurred += ManagedConnection_DataParseErrorOccurred;

            is_disposed = false;
            disconnectCountdown = new Timer(AttemptResuscitation, null, Timeout.Infinite, Timeout.Infinite);
        }
        #endregion


        #region Private Event Handlers
        /// <summary>
        /// The forwarders replace the sender with this wrapper so subscribers see the managed
        /// connection; the DataReceived forwarder passes on the inner connection's sender instead.
        /// </summary>
        private void conn_ConnectedChanged(object sender, bool isConnected)
        {
            if (ConnectedChanged != null)
                ConnectedChanged(this, isConnected);
        }
        private void conn_DataSent(object sender, TTxPacketType packet, TTxResponsePacketType response)
        {
            if (DataSent != null)
                DataSent(this, packet, response);
        }
        private void conn_DataReceived(object sender, TRxPacketType packet)
        {
            if (DataReceived != null)
                DataReceived(sender, packet);
        }
        private void conn_ByteDataSent(object sender, byte[] data)
        {
            if (ByteDataSent != null)
                ByteDataSent(this, data);
        }
        private void ManagedConnection_ByteDataReceived(object sender, byte[] data)
        {
            if (ByteDataReceived != null)
                ByteDataReceived(this, data);
        }
        private void ManagedConnection_DataErrorOccurred(object sender, byte[] data)
        {
            if (DataErrorOccurred != null)
                DataErrorOccurred(this, data);
        }
        private void ManagedConnection_DataParseErrorOccurred(object sender, byte[] data)
        {
            if (DataParseErrorOccurred != null)
                DataParseErrorOccurred(this, data);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Called when the connection state changes between connected and not connected. Which includes first connection in this session.
        /// </summary>
        /// <param name="isConnected">True = has become connected. False = has become disconnected</param>
        public void OnConnectedChanged(bool isConnected)
        {
            // The new state is stored even when nobody is subscribed, so the next call compares
            // against the real last state; for example, false then true raises true, and true then
            // true raises nothing.
            bool oldVal = this.isConnected;
            this.isConnected = isConnected;

            if (ConnectedChanged == null)
                return;

            //Only trigger the event if the connection state has changed
            if (!isConnected && oldVal)
            {
                ConnectedChanged(this, false);
            }
            else if (isConnected && !oldVal)
            {
                ConnectedChanged(this, true);
            }
        }

        public void Open()
        {
            conn.Open();
            // Arms the countdown and reports connected right after the inner open returns, without
            // waiting for any traffic.
            ResetDisconnectCountdown();
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        public void Close()
        {
            if (disconnectCountdown != null)
            {
                // Stopping the timer first keeps a heartbeat from firing against a connection that
                // is being closed.
                disconnectCountdown.Change(Timeout.Infinite, Timeout.Infinite);
                conn.Close();
            }
        }
        #endregion

        #region Private/Helper Methods

        /// <summary>
        /// Each call pushes the deadline back a full ten seconds and never repeats on its own, so
        /// the heartbeat only fires after ten seconds with no valid response.
        /// </summary>
        private void ResetDisconnectCountdown()
        {
            lock (pulse_lock)
            {
                // Checked under the lock that Dispose also takes, so Change is never called on a
                // timer that Dispose has already released.
                if (!is_disposed)
                {
                    const int TEN_SECONDS_MS = 10000;
                    disconnectCountdown.Change(TEN_SECONDS_MS, Timeout.Infinite);
                }
            }

            // Raises ConnectedChanged only if the previous state was disconnected.
            OnConnectedChanged(true);
        }

        private void CheckConnection(object state)
        {
            if (isConnected)
                OnConnectedChanged(true);
            else
                OnConnectedChanged(false);
        }

        /// <summary>
        /// Attempts to determine if the connection is dead or just slow by sending
        /// the heartbeat packet and seeing if the radio responds.
        /// </summary>
        /// <param name="state">Unused</param>
        private void AttemptResuscitation(object state)
        {
            //Don't bother with the resuscitation attempt if no heartbeat packet is specified.
            if (HeartbeatPacket == null)
                return;

            //Send heartbeat packet to test connection availability
            Logger.Warning("Inactivity detected on connection. Sending heartbeat to test connectivity.");

            // Goes through this class's Send, so a valid reply already rearms the timer and
            // reports connected there.
            TTxResponsePacketType response = Send(HeartbeatPacket);
            if (response == null || !VerifyIsValidResponse(response))
            {
                //The connection is broken, so inform all subscribers.
                OnConnectedChanged(false);

                lock (pulse_lock)
                {
                    if (!is_disposed)
                    {
                        const int TEN_SECONDS_MS = 10000;
                        // Rearms the one-shot timer so a broken link is retried with another
                        // heartbeat every ten seconds.
                        disconnectCountdown.Change(TEN_SECONDS_MS, Timeout.Infinite);
                    }
                }
            }

            // The response may be null here; VerifyIsValidResponse is called with it anyway, so
            // overrides must accept null.
            string succeeded = VerifyIsValidResponse(response) ? "successful" : "unsuccessful";
            Logger.Debug("\tThe hearbeat status was " + succeeded);

            PrintResponse(response);
        }

        public abstract void PrintResponse(TTxResponsePacketType response);
        public abstract bool VerifyIsValidResponse(TTxResponsePacketType response);
        /// <summary>
        /// Called by Send when the inner Send throws; it receives by ref the value held before the
        /// call, which is the default for the response type.
        /// </summary>
        public abstract void MarkErrorWithResponse(ref TTxResponsePacketType response, Exception error);

        public TTxResponsePacketType Send(TTxPacketType packet)
        {
            // Stays at the default, null for this class-constrained type, if the inner Send throws
            // before assigning.
            TTxResponsePacketType ret = default(TTxResponsePacketType);
            try {
                ret = conn.Send(packet);
            }
            catch (Exception e) {
                MarkErrorWithResponse(ref ret, e);
            }

            // Exceptions and invalid replies leave the countdown running, so repeated failures end
            // in a heartbeat attempt.
            if (ret != null && VerifyIsValidResponse(ret)) {
                ResetDisconnectCountdown();
            }

            return ret;
        }
        #endregion

        #region IDisposable Methods
        /// <summary>
        /// The bulk of the clean-up code is implemented in Dispose(bool)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag and is_disposed make further Dispose calls do nothing.
            if (disposing && !is_disposed) {
                conn.DataReceived -= conn_DataReceived;

                lock (pulse_lock) {
                    // Set inside the lock so a concurrent rearm either finishes before the timer
                    // is disposed or sees the flag and skips it.
                    is_disposed = true;
                    if (disconnectCountdown != null) {
                        disconnectCountdown.Change(Timeout.Infinite, Timeout.Infinite);
                        disconnectCountdown.Dispose();
                    }
                }

                conn.Dispose();
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The packet used to determine if the radio is connected and able to respond.
        /// </summary>
        public TTxPacketType HeartbeatPacket { get; set; }
        /// <summary>
        /// Gets whether or not the underlying connection is open.
        /// </summary>
        public bool IsOpen { get { return conn.IsOpen; } }
        /// <summary>
        /// These counters and the display text come straight from the inner connection.
        /// </summary>
        public int DataErrors { get { return conn.DataErrors; } }
        public int ParseErrors { get { return conn.ParseErrors; } }
        public string DisplayString { get { return conn.DisplayString; } }
        #endregion

        #region Protected Members
        private readonly object pulse_lock = new object();
        private readonly object queue_lock = new object();
        #endregion

        #region Private Members
        private IConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType> conn;
        private Timer disconnectCountdown;
        private Timer checkConnectionTimer;
        /// <summary>
        /// Last state reported by OnConnectedChanged, used to raise the event only on a change.
        /// </summary>
        private bool isConnected;
        private bool is_disposed;
        #endregion
    }
}
