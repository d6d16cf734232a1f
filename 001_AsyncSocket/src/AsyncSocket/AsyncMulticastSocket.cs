/*
 * Keeps a UDP multicast socket alive, queues outgoing datagrams and raises ReceiveData for each
 * datagram received. The constructor makes a first connect attempt at once, and a 5-second timer
 * retries whenever the socket field is null. Any send or receive failure calls Close, which nulls
 * the socket, so the next tick rebuilds it. Init creates one AsyncSocketOp for receiving and one
 * for sending, both on the same socket. Send appends a copy of the data to sendBuffer and starts
 * the send op, which drains that queue in order. In txOnly mode the socket is not bound or joined,
 * and no receive handlers are attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Timers;
using System.Net;
using ValneTia.Logging;

namespace AsyncSocket
{
    public class AsyncMulticastSocket : IDisposable
    {
        public event ReceiveDataHandler ReceiveData;
        /// <summary>
        /// Used with a zero-timeout TryEnter, so a tick that fires while an earlier tick is still
        /// connecting is skipped rather than queued.
        /// </summary>
        object connectTimerLock = new object();
        System.Timers.Timer reconnectTimer = new System.Timers.Timer();

        /// <summary>
        /// FIFO queue of datagram copies waiting to be sent, shared between Send callers and the
        /// send op; every access locks the list itself.
        /// </summary>
        LinkedList<byte[]> sendBuffer = new LinkedList<byte[]>();

        Socket socket;
        AsyncSocketOp recvAsyncOp;
        AsyncSocketOp sendAsyncOp;
        int bufferSize;

        int ttl;
        bool txOnly;
        IPAddress source;

        public AsyncMulticastSocket(IPEndPoint endpoint, int ttl, int bufferSize, bool txOnly)
        {
            Log = new NullLogger();
            this.txOnly = txOnly;
            this.ttl = ttl;
            this.EndPoint = endpoint;
            this.bufferSize = bufferSize;

            // Calling the handler directly makes the first connect attempt synchronous, so
            // Connected can already be true when the constructor returns; the timer only covers
            // later retries.
            reconnectTimer_Tick(null, null);

            this.reconnectTimer.Interval = 5000;
            this.reconnectTimer.Elapsed += new ElapsedEventHandler(reconnectTimer_Tick);
            this.reconnectTimer.Start();            
        }

        public ILogger Log { get; set; }

        public IPEndPoint EndPoint { get; private set; }

        public IPAddress Source
        {
            get
            {
                return source;
            }

            // Stops and restarts the receive op while holding the lock that AsyncSocketOp itself
            // takes (lock(this)), so no receive is issued while source changes; Monitor is
            // reentrant, so the inner Stop/Start calls do not deadlock.
            set
            {
                lock (recvAsyncOp)
                {
                    recvAsyncOp.Stop();
                    source = value;
                    recvAsyncOp.Start();
                }
            }
        }

        /// <summary>
        /// Used for reconnecting and for when socket is closed rather than Dispose
        /// </summary>
        private void reconnectTimer_Tick(object sender, ElapsedEventArgs e)
        {
            // A zero timeout returns false immediately if another tick holds the lock.
            bool takenLock = System.Threading.Monitor.TryEnter(connectTimerLock, TimeSpan.FromSeconds(0));
            if (takenLock)
            {
                try
                {
                    // Reconnects only while the socket is null, which happens before the first
                    // success and after Close.
                    if (this.socket == null)
                    {
                        TryReconnect();
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(connectTimerLock);
                }
            }
        }

        /// <summary>
        /// When TryConnnect returns null nothing changes, and the next timer tick tries again.
        /// </summary>
        private void TryReconnect()
        {
            Socket skt = TryConnnect();
            if (skt != null)
            {
                try
                {
                    Init(skt, bufferSize);
                }
                catch (Exception exc)
                {
                    Log.Error("UDPAsyncSocket error initializing: endpoint=" + EndPoint + ",   " + exc);
                }
            }
        }

        /// <summary>
        /// Close runs first so any earlier socket and ops are shut down and their handlers detached
        /// before the new ones replace them.
        /// </summary>
        private void Init(Socket socket, int bufferSize)
        {
            Close();

            this.socket = socket;
            recvAsyncOp = new AsyncSocketOp(bufferSize);
            sendAsyncOp = new AsyncSocketOp(bufferSize);

            sendAsyncOp.OnAsyncOpAction += new OnAsyncOpActionDel(sendAsyncOp_OnAsyncOpAction);
            // With txOnly the receive op has no action handler, so its Start below enters the
            // loop, performs nothing and stops itself at once.
            if (!txOnly)
            {
                recvAsyncOp.OnAsyncOpAction += new OnAsyncOpActionDel(recvAsyncOp_OnAsyncOpAction);
                recvAsyncOp.OnAsyncOpActionComplete += new OnAsyncOpActionCompleteDel(recvAsyncOp_OnAsyncOpActionComplete);
            }
            recvAsyncOp.DebugStr = "Recv";
            sendAsyncOp.DebugStr = "Send";

            recvAsyncOp.Start();
        }

        public bool Connected
        {
            get { return (socket != null); }
        }

        /// <summary>
        /// Builds and configures a fresh UDP socket, returning null on any failure so the caller
        /// simply waits for the next tick.
        /// </summary>
        private Socket TryConnnect()
        {
            Socket skt = null;
            try
            {
                skt = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                Log.Debug("Multicast Socket joining group: " + EndPoint.Address);
                // ReuseAddress lets other sockets on this host bind the same multicast port.
                skt.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Loopback on means datagrams sent from this host are also delivered to local
                // members of the group.
                skt.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);
                Log.Debug("Multicast Socket TTL=" + ttl + " for " + EndPoint.Address);
                // TTL bounds how many router hops the sent datagrams may travel.
                skt.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ttl);

                if (!txOnly)
                {
                    Log.Debug("Multicast Socket connecting to: " + EndPoint);
                    // Receiving sockets bind to any local address on the group's port and then
                    // join the group; transmit-only sockets skip both.
                    skt.Bind(new IPEndPoint(IPAddress.Any, EndPoint.Port));
                    skt.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(EndPoint.Address));
                }
            }
            catch (Exception exc)
            {
                Log.Error("Multicast socket failed, " + exc);
                // A partly configured socket is shut down and closed so it is not left open when
                // the attempt fails.
                if (skt != null)
                {
                    try
                    {
                        skt.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                    }
                    skt.Close();
                    skt = null;
                }
                return null;
            }

            return skt;
        }

        /// <summary>
        /// The socket field is cleared before the old socket is shut down, so Connected turns false
        /// and Send stops queueing while teardown runs.
        /// </summary>
        private void Close()
        {
            try
            {
                Socket tempSock;
                tempSock = socket;
                socket = null;
                if (tempSock != null)
                {
                    try
                    {
                        tempSock.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                    }
                    tempSock.Close();
                }
            }
            catch (Exception)
            {
            }

            // Queued datagrams are discarded; they are not resent after a reconnect.
            lock (sendBuffer)
            {
                sendBuffer.Clear();
            }

            AsyncSocketOp tempRecvAsyncOp = recvAsyncOp;
            if (tempRecvAsyncOp != null)
            {
                tempRecvAsyncOp.OnAsyncOpAction -= recvAsyncOp_OnAsyncOpAction;
                tempRecvAsyncOp.OnAsyncOpActionComplete -= recvAsyncOp_OnAsyncOpActionComplete;
                // The op fields keep pointing at the disposed ops; after disposal their Start does
                // nothing because their SocketAsyncEventArgs is null.
                tempRecvAsyncOp.Dispose();
            }

            AsyncSocketOp tempSendAsyncOp = sendAsyncOp;
            if (tempSendAsyncOp != null)
            {
                tempSendAsyncOp.OnAsyncOpAction -= sendAsyncOp_OnAsyncOpAction;
                tempSendAsyncOp.Dispose();
            }
        }

        /// <summary>
        /// Issues one receive; the return value of ReceiveMessageFromAsync is reported back so
        /// AsyncSocketOp knows whether completion comes later through the Completed event (true) or
        /// has already happened (false).
        /// </summary>
        private void recvAsyncOp_OnAsyncOpAction(SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed)
        {
            try
            {
                // ReceiveMessageFromAsync requires RemoteEndPoint to be set before each call.
                eventArgs.RemoteEndPoint = EndPoint;
                willRaiseEvent = socket.ReceiveMessageFromAsync(eventArgs);
                wasOpPerformed = true;
            }
            catch (Exception ex)
            {
                OnSocketException(ex);
            }
        }

        /// <summary>
        /// Takes the oldest queued datagram, or null when the queue is empty.
        /// </summary>
        private byte[] GetNextDataToSend()
        {
            lock (sendBuffer)
            {
                if (sendBuffer.Count > 0)
                {
                    byte[] bytes = sendBuffer.First.Value;
                    sendBuffer.RemoveFirst();
                    return bytes;
                }
            }
            return null;
        }

        private void sendAsyncOp_OnAsyncOpAction(SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed)
        {
            try
            {
                // When nothing is queued, wasOpPerformed stays false, so AsyncSocketOp ends its
                // loop and stops; the next Send starts it again.
                byte[] sendData = GetNextDataToSend();

                if (sendData != null && sendData.Length > 0)
                {
                    // The op's buffer has a fixed size of bufferSize, so a datagram must be no
                    // longer than that; a longer one makes BlockCopy throw, which reaches the
                    // catch and closes the socket.
                    Buffer.BlockCopy(sendData, 0, eventArgs.Buffer, 0, sendData.Length);
                    // Limits the send to this datagram's length, so leftover bytes from an
                    // earlier, longer datagram are not sent.
                    eventArgs.SetBuffer(0, sendData.Length);

                    eventArgs.RemoteEndPoint = EndPoint;

                    willRaiseEvent = socket.SendToAsync(eventArgs);
                    wasOpPerformed = true;
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        private void OnSocketException(Exception ex)
        {
            Log.Error("Socket Exception: " + ex.Message);
            Close();
        }

        private void OnSocketError(SocketError error, int bytesTransferred)
        {
            Log.Error("Socket returned Error: " + error + ",  BytesTransferred = " + bytesTransferred);
            Close();
        }

        /// <summary>
        /// The event buffer is reused by the next receive, so exactly BytesTransferred bytes are
        /// copied out first; for example, a 300-byte datagram yields a new 300-byte array.
        /// </summary>
        private void recvAsyncOp_OnAsyncOpActionComplete(SocketAsyncEventArgs eventArgs)
        {
            if (eventArgs.SocketError == SocketError.Success)
            {
                byte[] recvData = new byte[eventArgs.BytesTransferred];
                Buffer.BlockCopy(eventArgs.Buffer, 0, recvData, 0, recvData.Length);
                try
                {
                    if (ReceiveData != null)
                    {
                        ReceiveData(this, recvData);
                    }
                }
                catch (Exception exc)
                {
                    Log.Error("AsyncMulticastSocket.recvAsyncOp: " + exc);
                }
            }
            else
            {
                // Any socket error tears down the socket, leaving reconnection to the timer.
                OnSocketError(eventArgs.SocketError, eventArgs.BytesTransferred);
            }
        }

        /// <summary>
        /// Copies the first length bytes, so the caller may reuse its array at once; while not
        /// connected the data is silently dropped.
        /// </summary>
        public void Send(byte[] data, int length)
        {
            if (Connected)
            {
                lock (sendBuffer)
                {
                    byte[] dataCopy = new byte[length];
                    Array.Copy(data, 0, dataCopy, 0, length);
                    sendBuffer.AddLast(dataCopy);
                }

                // Start does nothing if the send loop is already running, and the running loop
                // picks up the newly queued item.
                sendAsyncOp.Start();
            }
        }
        
        public void Dispose()
        {
            // The timer is stopped before Close so that a later tick does not see the null socket
            // and reconnect after disposal.
            reconnectTimer.Stop();
            reconnectTimer.Dispose();

            this.Close();
        }
    }
}
