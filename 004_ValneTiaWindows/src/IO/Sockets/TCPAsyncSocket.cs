/*
 * Wraps a TCP socket so that connecting, receiving and sending complete asynchronously and report
 * through events. Connect starts BeginConnect together with a timeout callback, and whichever
 * reaches BeginConnectCallback first settles the attempt, either starting the receive loop or
 * closing. Received bytes are appended to ReceiveStream before DataReceived is raised. Send queues
 * bytes in sendBuffer, and the send operation drains that buffer in chunks of at most its buffer
 * size. Close, receive errors and failures while starting a send all tear down the socket, discard
 * queued and received data, and raise Closed if the socket had been connected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO;

using ValneTia.IO.Sockets;
using ValneTia.IO.Streaming;
using ValneTia.Networking;
using ValneTia.Timing;

namespace ValneTia.Windows.IO.Sockets
{
    /// <summary>
    /// A TCP Socket where all events are asynchronous.
    /// </summary>
    public class TCPAsyncSocket : ISocket , IDisposable
    {
        //ValneTia: ISocket Implementation
        #region "ValneTia : ISocket Implementation"
        public event OnAsyncSocketEventDel ConnectionAttempted;
        /// <summary>
        /// Raised after new bytes have been appended to ReceiveStream; handlers read them from the
        /// sender's ReceiveStream.
        /// </summary>
        public event OnAsyncSocketEventDel DataReceived;
        /// <summary>
        /// Raised from Close only when the socket was last seen connected, so a run of Close calls
        /// yields one notification.
        /// </summary>
        public event OnAsyncSocketEventDel Closed;
                
        public Socket Socket
        {
            get; private set;
        }

        public Stream ReceiveStream
        {
            get; private set;
        }

        public bool Connected { get { return Socket.Connected; } }
        /// <summary>
        /// Set from the accepted socket in the constructor, or from the target host in Connect
        /// before the attempt, so it holds the target even if connecting fails.
        /// </summary>
        public ValneTia.Networking.IPEndPoint RemoteEndPoint { get; private set; }
        #endregion

        #region "Async Operations"
        /// <summary>
        /// Cleared by whichever of the real connect completion or the timeout callback runs first;
        /// the later one sees false and returns without effect.
        /// </summary>
        private bool isWaitingForConnectCallback = false;
        private AsyncSocketOperation recvAsyncOp = new AsyncSocketOperation(10000);
        private AsyncSocketOperation sendAsyncOp = new AsyncSocketOperation(10000);
        #endregion

        //Buffers
        LinkedListStream sendBuffer = new LinkedListStream();

        //Misc
        bool lastConnectState = false;
        /// <summary>
        /// Timeout timer for the current Connect, stopped once BeginConnectCallback settles the
        /// attempt.
        /// </summary>
        DelayedCallback connectCallback = null;

        //-------------------------------
        // CONSTRUCTORS
        public TCPAsyncSocket(int bufferSize, Stream receiveStream)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            Init(socket, bufferSize, receiveStream);
        }

        public TCPAsyncSocket(Socket socket, int bufferSize, Stream receiveStream)
        {
            // Only a connected socket has a remote end point to copy; otherwise RemoteEndPoint
            // stays null until Connect.
            if (socket.Connected)
            {
                System.Net.IPEndPoint ep = socket.RemoteEndPoint as System.Net.IPEndPoint;
                RemoteEndPoint = new ValneTia.Networking.IPEndPoint(ep.Address.ToString(), ep.Port);
            }

            Init(socket, bufferSize, receiveStream);
        }

        private void Init(Socket socket, int bufferSize, Stream receiveStream)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            Socket = socket;
            ReceiveStream = receiveStream;

            // Recording the state here lets Close raise Closed for a socket that arrived already
            // connected.
            lastConnectState = Connected; //The socket may have been constructed from an accepted connection

            recvAsyncOp.OnAsyncOpAction += new OnAsyncOpActionDel(recvAsyncOp_OnAsyncOpAction);
            recvAsyncOp.OnAsyncOpActionComplete += new OnAsyncOpActionCompleteDel(recvAsyncOp_OnAsyncOpActionComplete);

            sendAsyncOp.OnAsyncOpAction += new OnAsyncOpActionDel(sendAsyncOp_OnAsyncOpAction);

            recvAsyncOp.DebugStr = "Recv";
            sendAsyncOp.DebugStr = "Tran";

            // An accepted, already connected socket starts receiving at once; a new socket waits
            // for BeginConnectCallback to start it.
            if (Socket.Connected) recvAsyncOp.Start();
        }

        //Connection Callbacks
        public void Connect(ValneTia.Networking.IPEndPoint host, TimeSpan timeout)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            try
            {
                lock (this)
                {
                    // Any previous connection is shut down first; the new attempt always uses a
                    // fresh Socket object.
                    CloseSocket();

                    isWaitingForConnectCallback = true;

                    IPAddress hostIP = IPAddress.Parse(host.Address);
                    System.Net.IPEndPoint hostEP = new System.Net.IPEndPoint(hostIP, host.Port);

                    this.RemoteEndPoint = host;

                    //Connection timeout callback
                    connectCallback = DelayedCallback.Invoke(timeout,
                        new AsyncCallback(BeginConnectCallback), new object[] { null });

                    // The new socket travels as the async state, and BeginConnectCallback adopts
                    // it as Socket only on the real completion path; a null result leaves Socket
                    // unchanged.
                    Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    IAsyncResult connectAsync =
                        socket.BeginConnect(hostEP, new AsyncCallback(BeginConnectCallback), socket);

                    // Blocks the caller for up to the timeout while holding the lock.
                    // BeginConnectCallback needs the same lock, so a completion arriving during
                    // the wait blocks until connectTimedOut has been set.
                    connectTimedOut = !connectAsync.AsyncWaitHandle.WaitOne((int)timeout.TotalMilliseconds, true);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception in Socket.Connect: " + ex.Message);
                // If an exception occurs before any callback has run, the attempt is settled here
                // with a null result, which closes and still raises ConnectionAttempted.
                if (isWaitingForConnectCallback) BeginConnectCallback(null);
            }
        }

        private void CloseSocket()
        {
            try
            {
                // Only a connected socket is torn down and its receive loop stopped; errors are
                // logged and rethrown to the caller.
                if (Socket.Connected)
                {
                    Socket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                    Socket.Disconnect(false);
                    Socket.Close();
                    Socket.Dispose();
                    recvAsyncOp.Stop();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception in Socket.Close: " + ex.Message);
                throw;
            }
        }

        public void Close()
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            CloseSocket();
            sendBuffer.Clear();
            // Reads ReceiveStream.Length bytes into a throwaway array, discarding whatever
            // received data is left.
            byte[] tmp = new byte[ReceiveStream.Length];
            ReceiveStream.Read(tmp, 0, tmp.Length);

            // lastConnectState makes Closed fire only on a change from connected to closed;
            // exceptions from handlers are logged and swallowed.
            if (lastConnectState)
            {
                lastConnectState = false;

                if (Closed != null)
                {
                    try
                    {
                        Closed(this);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Exception in Socket.Stop: " + ex.Message);
                    }
                }
            }
            
        }

        bool connectTimedOut;
        
        void BeginConnectCallback(IAsyncResult res)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            if (!isWaitingForConnectCallback) return; // Ignore result since we've timed out

            isWaitingForConnectCallback = false;

            // A null result comes from the timeout callback or from the exception path in Connect.
            Socket socket = (res == null) ? null : res.AsyncState as Socket;

            lock (this)
            {
                if (socket != null) Socket = socket;
                if (connectCallback != null) connectCallback.Stop();

                lastConnectState = Connected;
            }

            if (Connected)
            {
                recvAsyncOp.Start();  
            }

            // A socket that connected only after the wait in Connect timed out is still closed,
            // even though receiving has already started.
            if (!Connected || connectTimedOut)
            {
                Close();
            }

            // Client will always be notified
            if (ConnectionAttempted != null) ConnectionAttempted(this);
        }
        
        //-------------------------------
        // SENDING FUNCTIONS
        //
        public void Send(byte[] data)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            // Data passed while disconnected is neither queued nor sent, and no error is raised.
            if (Connected)
            {
                // The sendBuffer lock is shared with GetNextDataToSend, so queuing and draining
                // never interleave.
                lock (sendBuffer)
                {
                    sendBuffer.Write(data);
                }

                sendAsyncOp.Start();
            }
        }

        #region "AsyncOp Eventhandlers"
        void recvAsyncOp_OnAsyncOpAction(System.Net.Sockets.SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            try
            {
                // ReceiveAsync returns true when it will complete later through the completion
                // event, and false when it finished synchronously; willRaiseEvent passes this on
                // to the operation.
                willRaiseEvent = Socket.ReceiveAsync(eventArgs);
                wasOpPerformed = true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception in Socket.recvAsyncOp_OnAsyncOpAction: " + ex.Message);
                Close();
            }
        }

        void recvAsyncOp_OnAsyncOpActionComplete(System.Net.Sockets.SocketAsyncEventArgs eventArgs)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            // Zero bytes with Success means the peer closed its side, so, like any socket error,
            // it leads to Close.
            if (eventArgs.SocketError == SocketError.Success && eventArgs.BytesTransferred > 0) // Bytes transfered to buffer
            {
                ReceiveStream.Write(eventArgs.Buffer, eventArgs.Offset, eventArgs.BytesTransferred);

                // Exceptions thrown by DataReceived handlers are logged and do not close the
                // socket.
                try
                {
                    if (DataReceived != null)
                    {
                        DataReceived(this); //Pass the socket, because it has a buffer
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Exception in Socket.recvAsyncOp_OnAsyncOpActionComplete: " + ex.Message);
                }

            }
            else
            {
                Close();
            }
        }

        void sendAsyncOp_OnAsyncOpAction(System.Net.Sockets.SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            try
            {
                byte[] nextData = GetNextDataToSend();

                // An empty queue leaves wasOpPerformed false, so no send is issued.
                if (nextData != null && nextData.Length > 0)
                {
                    // The chunk is copied to the start of the operation's buffer, and the window
                    // is narrowed to its length so only these bytes go out.
                    System.Buffer.BlockCopy(nextData, 0, eventArgs.Buffer, 0, nextData.Length);
                    eventArgs.SetBuffer(0, nextData.Length);

                    willRaiseEvent = Socket.SendAsync(eventArgs);
                    wasOpPerformed = true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception in Socket.sendAsyncOp_OnAsyncOpAction: " + ex.Message);
                Close();
            }
        }
        #endregion

        byte[] GetNextDataToSend()
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocket");

            byte[] data;

            lock (sendBuffer)
            {
                // Each call takes at most the operation's BufferSize bytes. For example, with a
                // BufferSize of 10000, 25000 queued bytes leave in chunks of 10000, 10000 and 5000
                // across successive calls.
                data = new byte[(int)Math.Min(sendBuffer.Length, sendAsyncOp.BufferSize)];
                sendBuffer.Read(data);
                return data;
            }
        }

        #region "IDisposable Implementation"
        bool isDisposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                // Managed cleanup detaches the handlers before disposing the operations and
                // closing the socket; Closed is not raised here.
                if (disposing)
                {
                    //Unsubscribe asyncop handlers
                    recvAsyncOp.OnAsyncOpAction -= new OnAsyncOpActionDel(recvAsyncOp_OnAsyncOpAction);
                    recvAsyncOp.OnAsyncOpActionComplete -= new OnAsyncOpActionCompleteDel(recvAsyncOp_OnAsyncOpActionComplete);
                    sendAsyncOp.OnAsyncOpAction -= new OnAsyncOpActionDel(sendAsyncOp_OnAsyncOpAction);
                  
                    //Dispose the async operations
                    recvAsyncOp.Dispose();
                    sendAsyncOp.Dispose();

                    if (Socket != null) Socket.Close();
                }
            }

            // The flag is set even when disposing is false, so every later public call and handler
            // throws ObjectDisposedException.
            isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
