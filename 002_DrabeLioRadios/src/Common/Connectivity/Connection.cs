/*
 * Turns a connection medium's raw byte stream into packet events, and sends packets through a
 * subclass's DoSend. The constructor subscribes to the medium's receive and send events. Under a
 * lock, each received chunk is joined to the bytes the previous parse left over and handed to
 * ProcessDataReceived, and the tail it returns is kept for the next chunk. Subclasses report
 * parsed packets and failures through the protected On... methods, which count errors and raise
 * the public events. Send throws unless the connection is open and not disposed, and after
 * Dispose, Open throws too.
 */
using System;
using ValneTia.Windows.IO;

namespace DrabeLio.Radios.Common.Connectivity
{
    /// <summary>
    /// Packet sending and receiving over a connection medium. Bytes from the medium go to
    /// ProcessDataReceived together with the tail it left unconsumed last time.
    /// </summary>
    public abstract class Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType> : IConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType>
        where TRxPacketType : class
        where TTxPacketType : class
        where TTxResponsePacketType : class
    {
        public delegate void ConnectedChangedHandler(object sender, bool isConnected);
        public delegate void PacketDataSentHandler(object sender, TTxPacketType packet, TTxResponsePacketType response);
        public delegate void PacketDataReceivedHandler(object sender, TRxPacketType packet);
        public delegate void ByteDataHandler(object sender, byte[] data);

        public event ConnectedChangedHandler ConnectedChanged;
        public event PacketDataSentHandler DataSent;
        public event PacketDataReceivedHandler DataReceived;
        public event ByteDataHandler ByteDataReceived;
        public event ByteDataHandler ByteDataSent;
        public event ByteDataHandler DataErrorOccurred;
        public event ByteDataHandler DataParseErrorOccurred;

        protected IConnectionMedium connectionMedium;
        readonly object receiveLock = new object();
        /// <summary>
        /// Holds the bytes of an unfinished packet from one receive to the next. It starts empty
        /// and is never null, because a null return from ProcessDataReceived is replaced by an
        /// empty array.
        /// </summary>
        byte[] unconsumed = new byte[0];
        bool disposed;

        /// <summary>
        /// Subscribes to the medium right away, so bytes the medium raises before Open still reach
        /// ProcessDataReceived. A null medium throws ArgumentNullException before any subscription
        /// is made.
        /// </summary>
        protected Connection(IConnectionMedium connectionMedium)
        {
            if (connectionMedium == null)
                throw new ArgumentNullException("connectionMedium");
            this.connectionMedium = connectionMedium;
            connectionMedium.DataReceived += medium_DataReceived;
            connectionMedium.DataSent += medium_DataSent;
        }

        /// <summary>
        /// Sends the packet and returns the reply.
        /// </summary>
        protected abstract TTxResponsePacketType DoSend(TTxPacketType packet);

        /// <summary>
        /// Handles received bytes; returns the bytes not yet consumed (an unfinished packet).
        /// </summary>
        protected abstract byte[] ProcessDataReceived(byte[] data);

        void medium_DataReceived(object sender, byte[] data)
        {
            // The lock serialises receive callbacks, so two chunks cannot both read the same tail
            // and then overwrite each other's leftover bytes.
            lock (receiveLock)
            {
                // The tail goes first, then the new chunk. For example, a 3-byte tail and a 5-byte
                // chunk give an 8-byte array, so a packet split across two chunks reaches the
                // parser whole.
                byte[] all = new byte[unconsumed.Length + data.Length];
                Buffer.BlockCopy(unconsumed, 0, all, 0, unconsumed.Length);
                Buffer.BlockCopy(data, 0, all, unconsumed.Length, data.Length);
                unconsumed = ProcessDataReceived(all) ?? new byte[0];
            }
        }

        void medium_DataSent(object sender, byte[] data)
        {
            if (ByteDataSent != null)
                ByteDataSent(this, data);
        }

        protected void OnDataReceived(TRxPacketType packet)
        {
            if (DataReceived != null)
                DataReceived(this, packet);
        }

        protected void OnByteDataReceived(byte[] data)
        {
            if (ByteDataReceived != null)
                ByteDataReceived(this, data);
        }

        /// <summary>
        /// The counter is raised before the event, so handlers already see DataErrors including
        /// this error. OnDataParseErrorOccurred below does the same with ParseErrors.
        /// </summary>
        protected void OnDataErrorOccurred(byte[] data)
        {
            DataErrors++;
            if (DataErrorOccurred != null)
                DataErrorOccurred(this, data);
        }

        protected void OnDataParseErrorOccurred(byte[] data)
        {
            ParseErrors++;
            if (DataParseErrorOccurred != null)
                DataParseErrorOccurred(this, data);
        }

        /// <summary>
        /// The medium is opened only if it is not open yet, but ConnectedChanged(true) is raised in
        /// both cases.
        /// </summary>
        public virtual void Open()
        {
            if (disposed)
                throw new InvalidOperationException("The connection has been disposed.");
            if (!connectionMedium.IsOpen)
                connectionMedium.Open();
            if (ConnectedChanged != null)
                ConnectedChanged(this, true);
        }

        public void Close()
        {
            connectionMedium.Close();
            if (ConnectedChanged != null)
                ConnectedChanged(this, false);
        }

        /// <summary>
        /// The state is checked before the argument, so a null packet on a closed connection gives
        /// InvalidOperationException. DataSent is raised only after DoSend returns, so if DoSend
        /// throws, no event is raised.
        /// </summary>
        public TTxResponsePacketType Send(TTxPacketType packet)
        {
            if (disposed || !IsOpen)
                throw new InvalidOperationException("The connection is not open.");
            if (packet == null)
                throw new ArgumentNullException("packet");
            TTxResponsePacketType response = DoSend(packet);
            if (DataSent != null)
                DataSent(this, packet, response);
            return response;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag makes a second Dispose do nothing. Handlers are removed before the
        /// medium is disposed, so the medium can no longer call back into this object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                disposed = true;
                connectionMedium.DataReceived -= medium_DataReceived;
                connectionMedium.DataSent -= medium_DataSent;
                connectionMedium.Dispose();
            }
        }

        public int DataErrors { get; private set; }
        public int ParseErrors { get; private set; }
        /// <summary>
        /// Reports false once the connection is disposed, whatever the medium says.
        /// </summary>
        public bool IsOpen { get { return !disposed && connectionMedium.IsOpen; } }
        public string DisplayString { get { return connectionMedium.DisplayString; } }
    }
}
