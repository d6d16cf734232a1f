/*
 * Keeps a UDP socket bound to a fixed local endpoint, receives datagrams asynchronously and sends
 * queued datagrams to given endpoints. Binding is tried once in the constructor and then by a
 * timer every five seconds; an attempt does nothing while a socket exists. Any socket exception or
 * error reported by an operation calls CleanupSocket, which closes the socket, drops queued sends
 * and disposes both operation objects, so the next tick binds a fresh socket. Each received
 * datagram is copied and raised through OnReceiveData with the sender and the local destination
 * address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using ValneTia.Logging;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Threading;


namespace ValneTia.Windows.IO.Sockets {
    public class UDPAsyncSocket : IDisposable {
        #region Static Members
        #endregion

        #region Public Members

        public event OnUDPAsyncSocketReceiveDataDel OnReceiveData;

        public Socket Socket {
            get { return socket; }
            private set { socket = value; }
        } 
        #endregion

        #region Constructors
        public UDPAsyncSocket(int receivePort)
            : this(new IPEndPoint(IPAddress.Any, receivePort)) {}

        public UDPAsyncSocket(IPEndPoint bindEndPoint) 
        : this(bindEndPoint, 65000) {}

        /// <summary>
        /// bufferSize sizes both the receive and send buffers and caps the length of one outgoing
        /// datagram. The direct call to the timer handler makes the first bind attempt before the
        /// constructor returns; if it fails, Socket stays null until a later tick succeeds.
        /// </summary>
        public UDPAsyncSocket(IPEndPoint bindEndPoint, int bufferSize) {
            receiveEndPoint = bindEndPoint;
            this.bufferSize = bufferSize;
            reconnectTimer_Elapsed(null, null);

            // Retries every 5000 ms for the whole life of the object. While the current socket
            // is still open, the attempt is skipped. Once
            // CleanupSocket has closed it, the next tick binds a new socket.
            reconnectTimer.Interval = 5000;
            reconnectTimer.Elapsed += new System.Timers.ElapsedEventHandler(reconnectTimer_Elapsed);
            reconnectTimer.Start();
        }

        void reconnectTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            // With a zero timeout, a tick that finds another attempt still running is skipped
            // rather than queued, so attempts never overlap.
            bool gotLock = System.Threading.Monitor.TryEnter(connectTimerLock, TimeSpan.FromSeconds(0));
            if (gotLock) {
                try {
                    TryReconnect();
                }
                finally {
                    System.Threading.Monitor.Exit(connectTimerLock);
                }
            }
        }

        private void TryReconnect() {
            if (Socket != null) {
                return;
            }
            // A null result means binding failed; nothing is retried until the next tick.
            var result = TryConnnect();
            if (result != null) {
                try {
                    Init(result, bufferSize);
                }
                catch (Exception ex) {
                    Logger.Error("UDPAsyncSocket error initializing: " + receiveEndPoint + ",   " + ex);
                }
            }
        }

        private Socket TryConnnect() {
            // Creates an IPv4 datagram socket with packet information enabled, which lets
            // ReceiveMessageFromAsync report the local address each datagram arrived on. If Bind
            // throws, for example because the port is in use, the socket is shut down and closed
            // and null is returned.
            Socket result = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            // Tell the socket we want the packet information.
            result.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);

            try {
                result.Bind(receiveEndPoint);

                Logger.Debug("UDPAsyncSocket Connecting: " + receiveEndPoint);
                Console.WriteLine("UDPAsyncSocket Connecting: " + receiveEndPoint);
                return result;
            }
            catch (Exception) {
                try {
                    result.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException) { }
                result.Close();
                result = null;
            }

            return null;
        }

        /// <summary>
        /// Only the receive operation is started here; the send operation starts from SendAsync
        /// when a packet is queued.
        /// </summary>
        private void Init(Socket socket, int bufferSize) {
            CleanupSocket(); //  Its possible for Init() to get called while the socket is already open.
            Socket = socket;
            recvAsyncOp = new AsyncSocketOperation(bufferSize);
            sendAsyncOp = new AsyncSocketOperation(bufferSize);
            recvAsyncOp.OnAsyncOpAction += recvAsyncOp_OnAsyncOpAction;
            recvAsyncOp.OnAsyncOpActionComplete += recvAsyncOp_OnAsyncOpActionComplete;

            sendAsyncOp.OnAsyncOpAction += sendAsyncOp_OnAsyncOpAction;
            sendAsyncOp.OnAsyncOpActionComplete += sendAsyncOp_OnAsyncOpActionComplete;

            recvAsyncOp.DebugStr = "Recv";
            sendAsyncOp.DebugStr = "Tran";
            recvAsyncOp.Start();
        }

        /// <summary>
        /// The finalizer and Dispose both end in Close, which stops the timer before cleanup so no
        /// later tick rebinds the socket.
        /// </summary>
        ~UDPAsyncSocket() {
            Dispose();
        }
        public void Dispose() {
            GC.SuppressFinalize(this);
            Close();
        }
        public void Close() {
            reconnectTimer.Stop();
            CleanupSocket();
        }
        /// <summary>
        /// Closes the current socket without stopping the timer, so a later tick binds a new one.
        /// </summary>
        public void Test_CleanupSocket() {
            CleanupSocket();
        }
        /// <summary>
        /// Each step tolerates a missing socket or operation, so this can run repeatedly from the
        /// error handlers, Close and Init. Handlers are detached before each operation is disposed.
        /// </summary>
        private void CleanupSocket() {
            try {
                var socket = Socket;
                if (socket != null) {
                    try {
                        socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException) { }
                    socket.Close();
                }
            }
            catch (Exception) { }
            Socket = null;

            // Clearing under the same lock used to enqueue and dequeue discards every packet not
            // yet sent.
            lock (sendQueue) {
                sendQueue.Clear();
            }

            var recvAsyncOp = this.recvAsyncOp;
            if (recvAsyncOp != null) {
                recvAsyncOp.OnAsyncOpAction -= recvAsyncOp_OnAsyncOpAction;
                recvAsyncOp.OnAsyncOpActionComplete -= recvAsyncOp_OnAsyncOpActionComplete;
                recvAsyncOp.Dispose();
            }

            var sendAsyncOp = this.sendAsyncOp;
            if (sendAsyncOp != null) {
                sendAsyncOp.OnAsyncOpAction -= sendAsyncOp_OnAsyncOpAction;
                sendAsyncOp.OnAsyncOpActionComplete -= sendAsyncOp_OnAsyncOpActionComplete;
                sendAsyncOp.Dispose();
            }
        }
        #endregion

        #region Private Members

        private AsyncSocketOperation recvAsyncOp = null;
        private AsyncSocketOperation sendAsyncOp = null;
        private Queue<TargetedDataPacket> sendQueue = new Queue<TargetedDataPacket>();
        private int bufferSize = 0;
        private EndPoint receiveEndPoint;

        private Socket socket;

        System.Timers.Timer reconnectTimer = new System.Timers.Timer();
        object connectTimerLock = new object();
        #endregion
        #region Receive Data
        #region recvAsyncOp_OnAsyncOpAction
        /// <summary>
        /// willRaiseEvent and wasOpPerformed report back to AsyncSocketOperation whether an
        /// operation was issued and whether its completion will arrive as an event. If the call
        /// throws, neither is set and the socket is cleaned up.
        /// </summary>
        private void recvAsyncOp_OnAsyncOpAction(SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed) {
            try {
                // ReceiveMessageFromAsync needs RemoteEndPoint set before the call. On completion
                // it holds the sender's endpoint, which the completion handler passes on.
                eventArgs.RemoteEndPoint = receiveEndPoint;
                willRaiseEvent = Socket.ReceiveMessageFromAsync(eventArgs);
                wasOpPerformed = true;
            }
            catch (Exception ex) {
                OnSocketException(ex);
            }
        }
        #endregion
        #region recvAsyncOp_OnAsyncOpActionComplete
        private void recvAsyncOp_OnAsyncOpActionComplete(SocketAsyncEventArgs eventArgs) {
            if (eventArgs.SocketError == SocketError.Success) {
                var data = new byte[eventArgs.BytesTransferred]; // This is the only place a new byte array is created in this class when data is received.
                // Copy the byte array so we don't put the buffer on the event queue (since it will be mangled later when another message comes in)
                Buffer.BlockCopy(eventArgs.Buffer, 0, data, 0, data.Length);
                try {
                    // Exceptions from subscribers are caught and written only to debug output, so
                    // a failing handler does not close the socket.
                    if (OnReceiveData != null) {
                        OnReceiveData(this, data, (IPEndPoint)eventArgs.RemoteEndPoint, eventArgs.ReceiveMessageFromPacketInfo.Address);
                    }
                }
                catch (Exception ex) {
                    System.Diagnostics.Debug.WriteLine("Hidden Error: " + ex.Message);
                    System.Diagnostics.Debug.WriteLine(ex.StackTrace);
                }
            }
            else {
                OnSocketError(eventArgs.SocketError, eventArgs.BytesTransferred);
            }
        }
        #endregion
        #endregion
        #region Send Data
        public void SendAsync(byte[] data, EndPoint remoteEndPoint) {
            // Two limits apply. A packet longer than the send buffer is rejected with an
            // exception. With 1000 packets already queued, the socket is cleaned up and the
            // exception is thrown to the caller; with 999 pending, the packet is enqueued and the
            // send operation started.
            if (data.Length > sendAsyncOp.BufferSize) {
                throw new Exception("Send data too large. Max is " + sendAsyncOp.BufferSize);
            }
            if (sendQueue.Count < 1000) {
                lock (sendQueue) {
                    sendQueue.Enqueue(new TargetedDataPacket(data, remoteEndPoint));
                }
                sendAsyncOp.Start();
            }
            else {
                var ex = new Exception("UDP Socket send queue too large. Closing.");
                OnSocketException(ex);
                throw ex;
            }
        }
        void sendAsyncOp_OnAsyncOpAction(SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed) {
            try {

                var dataToSend = GetNextDataToSend();

                if (dataToSend != null) {
                    // The packet is copied into the operation's own buffer, and SetBuffer narrows
                    // the send to its length, for example 200 bytes from offset 0. With an empty
                    // queue nothing is issued and wasOpPerformed keeps its incoming value.
                    Buffer.BlockCopy(dataToSend.Data, 0, eventArgs.Buffer, 0, dataToSend.Data.Length);
                    eventArgs.SetBuffer(0, dataToSend.Data.Length);
                    eventArgs.RemoteEndPoint = dataToSend.RemoteEndPoint;
                    willRaiseEvent = Socket.SendToAsync(eventArgs);
                    wasOpPerformed = true;
                }
            }
            catch (Exception ex) {
                OnSocketException(ex);
            }
        }
        private TargetedDataPacket GetNextDataToSend() {
            lock (sendQueue) {
                if (sendQueue.Count > 0) {
                    return sendQueue.Dequeue();
                }
            }
            return null;
        }
        void sendAsyncOp_OnAsyncOpActionComplete(SocketAsyncEventArgs eventArgs) {
            // A failure is reported and the socket cleaned up only when the error came with no
            // bytes transferred.
            if (eventArgs.SocketError != SocketError.Success && eventArgs.BytesTransferred <= 0) {
                OnSocketError(eventArgs.SocketError, eventArgs.BytesTransferred);
            }
        }
        #endregion
        #region Error Handling
        /// <summary>
        /// Both error paths log and then clean up; if the reconnect timer is still running, it
        /// rebinds on a later tick.
        /// </summary>
        private void OnSocketException(Exception ex) {
            Logger.Error("Socket Exception: " + ex.Message);
            CleanupSocket();
        }
        private void OnSocketError(SocketError error, int bytesTransferred) {
            Logger.Error("Socket returned Error: " + error + ",  BytesTransferred = " + bytesTransferred);
            CleanupSocket();
        }
        #endregion
    }
}
