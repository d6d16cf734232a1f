using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace AsyncSocket
{
    /// <summary>
    /// Represents an event handler that fires when a socket action is triggered.
    /// </summary>
    public delegate void OnAsyncSocketEventDel(TCPAsyncSocket asyncSocket);

    /// <summary>
    /// Represents an event handler that performs a socket action.
    /// </summary>
    public delegate void OnAsyncOpActionDel(SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool opWasPerformed);

    /// <summary>
    /// Represents an <see cref="OnAsyncOpActionDel"/> event handler that fires when the socket action is completed.
    /// </summary>
    public delegate void OnAsyncOpActionCompleteDel(SocketAsyncEventArgs eventArgs);

    /// <summary>
    /// Represents an event handler that fires when a socket has been accepted.
    /// </summary>
    public delegate void OnSocketAcceptDel(TCPAsyncSocket socket);

    /// <summary>
    /// Represents an event handler that fires when a client has connected.
    /// </summary>
    public delegate void OnSocketConnectDel(SocketClient client);

    /// <summary>
    /// Represents an event handler that fires when a client has disconnected.
    /// </summary>
    public delegate void OnSocketDisconnectDel(SocketClient client, string closeReason);

    /// <summary>
    /// Represents an event handler that fires when a socket has been removed.
    /// </summary>
    public delegate void OnSocketRemovalDel(TCPAsyncSocket socket, string closeReason);

    /// <summary>
    /// Represents a client socket that can connect and send and receive data in an asynchronous manner.
    /// </summary>
    public class TCPAsyncSocket : IDisposable
    {
        /// <summary>
        /// Triggered when a connection attempt finished.
        /// </summary>
        public event OnAsyncSocketEventDel OnConnectAttempt = null;

        /// <summary>
        /// Triggered when data is read from the socket.
        /// </summary>
        public event OnAsyncSocketEventDel OnReceiveData = null;

        /// <summary>
        /// Triggered when the socket closes itself due to close being called on it,
        /// or an error.
        /// </summary>
        public event Action<TCPAsyncSocket, string> OnClose = null;

        /// <summary>
        /// Gets the socket associated with this asynchronous socket.
        /// </summary>
        public Socket Socket { get; private set; }

        /// <summary>
        /// The stream into which all received data is writeen to.
        /// </summary>
        public Stream ReceiveStream { get; private set; }

        /// <summary>
        /// Each operation is built with 10000. sendAsyncOp.BufferSize later caps how many bytes go
        /// out per send.
        /// </summary>
        AsyncSocketOp recvAsyncOp = new AsyncSocketOp(10000);
        AsyncSocketOp sendAsyncOp = new AsyncSocketOp(10000);
        /// <summary>
        /// Outgoing bytes queue here until the send operation takes them. Every access locks on
        /// this stream.
        /// </summary>
        LinkedListStream sendBuffer = new LinkedListStream();

        /// <summary>
        /// True once this socket has been connected. OnClose fires only while it is true, so a
        /// socket that never connected closes without raising OnClose, and OnClose fires at most
        /// once per connection.
        /// </summary>
        bool lastConnectState = false;
        DelayedCallback connectCallback = null;
        /// <summary>
        /// Set when a connect begins. Whichever of the connect completion and the timeout reaches
        /// BeginConnectCallback first clears it, and the later one returns early.
        /// </summary>
        bool isWaitingForConnectCallback = false;
        int total = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="TCPAsyncSocket"/> class.
        /// </summary>
        public TCPAsyncSocket(int bufferSize, Stream receiveStream)
        {
            // IPv4 only. Connecting to an IPv6 address throws and closes the socket.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            Init(socket, bufferSize, receiveStream);
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="TCPAsyncSocket"/> class.
		/// </summary>
		public TCPAsyncSocket(Socket socket, int bufferSize, Stream receiveStream)
        {
            Init(socket, bufferSize, receiveStream);
        }

        /// <summary>
        /// Initializes an instance of <see cref="TCPAsyncSocket"/> with the given <see cref="Socket"/>
        /// and buffer size for the socket operations.
        /// </summary>
		void Init(Socket socket, int bufferSize, Stream receiveStream)
        {
            Socket = socket;
            ReceiveStream = receiveStream;

            // Captured so that a socket handed in already connected still raises OnClose when it
            // closes.
            lastConnectState = Connected;
            //Setup the completed events for the socket args instances
            recvAsyncOp.OnAsyncOpAction += new OnAsyncOpActionDel(recvAsyncOp_OnAsyncOpAction);
            recvAsyncOp.OnAsyncOpActionComplete += new OnAsyncOpActionCompleteDel(recvAsyncOp_OnAsyncOpActionComplete);

            sendAsyncOp.OnAsyncOpAction += new OnAsyncOpActionDel(sendAsyncOp_OnAsyncOpAction);

            recvAsyncOp.DebugStr = "Recv";
            sendAsyncOp.DebugStr = "Tran";

            // A socket that is not yet connected starts receiving from BeginConnectCallback
            // instead.
            if (Socket.Connected)
            {
                recvAsyncOp.Start();
            }
        }

        ~TCPAsyncSocket()
        {
            // Exceptions are swallowed because an unhandled exception on the finalizer thread
            // would end the process.
            try { Dispose(); }
            catch { }
        }

        /// <summary>
        /// Cleans up the resources used by this socket.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Close("TCPAsyncSocket.Dispose()");
        }

        /// <summary>
        /// Attempts to connect to a specified <see cref="System.Net.IPAddress"/> and a port.
        /// </summary>
        /// <param name="timeout">The time after which the connection attempt is given up.</param>
        public void ConnectAsync(IPAddress ip, int port, TimeSpan timeout)
        {
            try
            {
                // The lock makes the timeout handle visible to BeginConnectCallback. If the
                // connect completes at once, the callback blocks on this lock until
                // connectCallback is assigned, and then stops it.
                lock (this)
                {
                    isWaitingForConnectCallback = true;
                    IAsyncResult res = Socket.BeginConnect(ip, port, new AsyncCallback(BeginConnectCallback), null);
                    // The same callback is scheduled with a null result after the timeout. When
                    // the timeout arrives first, Connected is false and the socket is closed.
                    connectCallback = DelayedCallback.Invoke(timeout, new AsyncCallback(BeginConnectCallback), new object[] { null });
                }
            }
            catch (Exception) 
            {
                Close("TCPAsyncSocket.ConnectAsync() failed");
            }
        }

        void BeginConnectCallback(IAsyncResult res)
        {
            //if we already timed out and closed, then we can ignore any callbacks hanging around that might still get called when the com stack decides
            if (!isWaitingForConnectCallback)
                return;

            isWaitingForConnectCallback = false;

            lock (this)
            {
                if (connectCallback != null)
                {
                    connectCallback.Stop();
                }

                // Success is decided by Connected, not by the IAsyncResult.
                lastConnectState = Connected;
            }

            if (Connected)
            {
                // Receiving starts before OnConnectAttempt runs, so data can arrive while that
                // handler is still running.
                recvAsyncOp.Start();
            }

            // Raised on success and on failure alike; handlers should check Connected.
            if (OnConnectAttempt != null)
            {
                try
                {
                    OnConnectAttempt(this);
                }
                catch { }
            }

            // Closed only after the event so handlers see the socket before teardown.
            // lastConnectState is false here, so OnClose is not raised.
            if (!Connected)
            {
                Close("TCPAsyncSocket.BeginConnectCallback() failed");
            }
        }

        /// <summary>
        /// Returns a value that indicates if the underlying socket is connect to a remote host.
        /// </summary>
        public bool Connected
        {
            get
            {
                return Socket.Connected;
            }
        }

        /// <summary>
        /// Closes the current socket, ending the session for this socket and
        /// throwing an exception if other code uses the socket thereafter.
        /// </summary>
        public void Close(string closeReason)
        {
            // Close may run more than once, from errors, Dispose and the finalizer. The steps
            // below tolerate a socket that is already shut.
            try
            {
                // Shutdown throws on a socket that is not connected, which skips Disconnect and
                // Close. Socket.Dispose below still releases it.
                Socket.Shutdown(SocketShutdown.Both);
                Socket.Disconnect(false);
                Socket.Close();
            }
            catch (Exception)
            {
            }

            sendBuffer.Clear();
            // Reads and discards ReceiveStream.Length bytes from the current position. Length
            // throws on a stream that cannot seek, so such a stream makes Close throw here.
            byte[] _x = new byte[ReceiveStream.Length];
            ReceiveStream.Read(_x, 0, _x.Length);

            // A new delegate removes the earlier one because delegate equality compares target and
            // method.
            recvAsyncOp.OnAsyncOpAction -= new OnAsyncOpActionDel(recvAsyncOp_OnAsyncOpAction);
            recvAsyncOp.OnAsyncOpActionComplete -= new OnAsyncOpActionCompleteDel(recvAsyncOp_OnAsyncOpActionComplete);

            sendAsyncOp.OnAsyncOpAction -= new OnAsyncOpActionDel(sendAsyncOp_OnAsyncOpAction);
            
            
            try { recvAsyncOp.Dispose(); }
            catch { }
            try { sendAsyncOp.Dispose(); }
            catch { }
            try { Socket.Dispose(); }
            catch { }

            // Reset before raising, so a nested or later Close does not raise OnClose again.
            if (lastConnectState)
            {
                lastConnectState = false;
                if (OnClose != null)
                {
                    try { OnClose(this, closeReason); }
                    catch { }
                }
            }
        }

        void recvAsyncOp_OnAsyncOpAction(SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed)
        {
            try
            {
                // ReceiveAsync returns false when it completed synchronously, and then no
                // Completed event follows.
                willRaiseEvent = Socket.ReceiveAsync(eventArgs);
                wasOpPerformed = true;
            }
            catch (Exception)
            {
                Close("TCPAsyncSocket recv failed");
            }
        }

        void recvAsyncOp_OnAsyncOpActionComplete(SocketAsyncEventArgs eventArgs)
        {
            // Success with zero bytes means the peer closed its side, so it is handled like an
            // error.
            if (eventArgs.SocketError == SocketError.Success && eventArgs.BytesTransferred > 0)
            {
                total += eventArgs.BytesTransferred;

                // Data is appended to ReceiveStream before OnReceiveData fires, and handlers read
                // it from there.
                ReceiveStream.Write(eventArgs.Buffer, eventArgs.Offset, eventArgs.BytesTransferred);

                if (OnReceiveData != null)
                {
                    try
                    {
                        OnReceiveData(this);
                    }
                    catch { }
                }
            }
            else
            {
                Close("TCPAsyncSocket recv failed");
            }
        }

        /// <summary>
        /// Data is dropped without error while not connected.
        /// </summary>
        public void SendAsync(byte[] data)
        {
            if (Connected)
            {
                lock (sendBuffer)
                {
                    sendBuffer.Write(data);
                }

                sendAsyncOp.Start();
            }
        }

        void sendAsyncOp_OnAsyncOpAction(SocketAsyncEventArgs eventArgs, ref bool willRaiseEvent, ref bool wasOpPerformed)
        {
            try
            {
                // Empty when nothing is queued. Then no send is issued and wasOpPerformed stays
                // false.
                byte[] data = GetNextDataToSend();

                if (data != null && data.Length > 0)
                {
                    // eventArgs.Buffer must hold at least sendAsyncOp.BufferSize bytes. SetBuffer
                    // limits the send to this chunk. With BufferSize 10000 and 25000 bytes queued,
                    // successive calls send 10000, 10000 and 5000.
                    System.Buffer.BlockCopy(data, 0, eventArgs.Buffer, 0, data.Length);
                    eventArgs.SetBuffer(0, data.Length);

                    willRaiseEvent = Socket.SendAsync(eventArgs);
                    wasOpPerformed = true;
                }
            }
            catch (Exception)
            {
                Close("TCPAsyncSocket send failed");
            }
        }

        byte[] GetNextDataToSend()
        {
            lock (sendBuffer)
            {
                // Takes at most one buffer's worth; the rest stays queued.
                byte[] data = new byte[Math.Min(sendBuffer.Length, sendAsyncOp.BufferSize)];
                sendBuffer.Read(data);
                return data;
            }
        }
    }
}
