using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ValneTia.Logging;
using System.Timers;
using System.Collections.Generic;

namespace AsyncSocket
{
	/// <summary>
	/// Represents an event handler that fires when data is received by the socket.
	/// </summary>
	public delegate void OnUDPAsyncSocketReceiveDataDel(UDPAsyncSocket asyncSocket, byte[] data, IPEndPoint remoteEndPoint, IPAddress interfaceIP);

	/// <summary>
	/// Represents a UDP socket that can send and receive in an asynchronous fashion,
	/// and that reconnects itself periodically when the connection is lost.
	/// </summary>
	public class UDPAsyncSocket : IDisposable
	{
		/// <summary>
		/// Windows control code passed to IOControl in TryConnnect. It governs whether an ICMP
		/// port-unreachable reply to an earlier send surfaces as ConnectionReset on a later
		/// receive, which ReceiveCallback would treat as a failure.
		/// </summary>
		public const int SIO_UDP_CONNRESET = -1744830452;

		public event OnUDPAsyncSocketReceiveDataDel OnReceiveData = null;
		/// <summary>
		/// Null means the socket is bound to a system-chosen port on any interface (see TryConnnect).
		/// </summary>
		private IPEndPoint receiveEndPoint = null;

		private ILogger logger = null;
		public ILogger Logger { get { return logger; } set { logger = value; } }

		/// <summary>
		/// Constructs a <see cref="UDPAsyncSocket"/> and sets the socket for asynchronous sending and receiving of data.
		/// </summary>
        public UDPAsyncSocket() : this(null, 100000, false) { }

		/// <summary>
		/// Constructs a <see cref="UDPAsyncSocket"/> and sets the socket for asynchronous sending and receiving of data.
		/// </summary>
		/// <param name="receivePort">Listens for UDP messages on this port.</param>
        public UDPAsyncSocket(int receivePort) : this(new IPEndPoint(IPAddress.Any, receivePort)) { }

		/// <summary>
		/// Constructs a <see cref="UDPAsyncSocket"/> and sets the socket for asynchronous sending and receiving of data.
		/// </summary>
        public UDPAsyncSocket(IPEndPoint bindEndPoint) : this(bindEndPoint, 65000, false) { }

		/// <summary>
		/// Constructs a <see cref="UDPAsyncSocket"/> and sets the socket for asynchronous sending and receiving of data.
		/// </summary>
        public UDPAsyncSocket(IPEndPoint bindEndPoint, int bufferSize, bool isBroadcast) : this(bindEndPoint, bufferSize, isBroadcast, new IPAddress[0]) { }

        Queue<SendDataTo> sendQueue = new Queue<SendDataTo>();
        UdpClient udpClient = null;
        bool isConnected = false;
		int bufferSize = 0;
        IPAddress[] multicastAddresses = new IPAddress[0];
        /// <summary>
        /// Fires every 5000 ms for the whole lifetime of the socket, even while connected.
        /// TryReconnect does nothing while Connected is true.
        /// </summary>
        System.Timers.Timer reconnectTimer = new System.Timers.Timer();
        /// <summary>
        /// Guards connection setup and teardown. Monitor locks are reentrant, so TryReconnect and
        /// Init can call CleanupSocket while holding it.
        /// </summary>
        object connectTimerLock = new object();

        /// <summary>
        /// Every field that TryConnnect reads is assigned before the first attempt below. An empty
        /// multicastAddresses array joins no groups; null is rejected.
        /// </summary>
        public UDPAsyncSocket(IPEndPoint bindEndPoint, int bufferSize, bool isBroadcast, IPAddress[] multicastAddresses)
		{
            if(multicastAddresses == null) throw new ArgumentNullException("multicastAddresses");
            
            Logger = new NullLogger();
            IsBroadcastSocket = isBroadcast;
			receiveEndPoint = bindEndPoint;
			this.multicastAddresses = multicastAddresses;
            
            // The first attempt runs synchronously on the constructing thread, so the socket may
            // already be receiving when the constructor returns. If it fails, the timer retries.
            reconnectTimer_Elapsed(null, null);
            reconnectTimer.Interval = 5000;
            // System.Timers.Timer raises Elapsed on thread-pool threads, so ticks can overlap with
            // each other and with sends and receives.
            reconnectTimer.Elapsed += new ElapsedEventHandler(reconnectTimer_Elapsed);
            reconnectTimer.Start(); 
		}

        void reconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Waits only 10 ms. If another attempt or a cleanup holds the lock, this tick is
            // skipped rather than queued, and the next tick 5 seconds later tries again.
            bool timeoutOccured = !Monitor.TryEnter(connectTimerLock, TimeSpan.FromMilliseconds(10));
            if (!timeoutOccured) 
            {
                // Every exception is swallowed, so a failed attempt just waits for the next tick.
                try
                {
                    TryReconnect();
                }
                catch{}
                finally 
                { 
                    Monitor.Exit(connectTimerLock); 
                }
            }
        }

        void TryReconnect() 
        {
            lock (connectTimerLock)
            {
                // Connected goes false only through CleanupSocket, which every send or receive
                // error reaches.
                if (!Connected)
                {
                    try
                    {
                        // The old client is closed first so its port is released before the new
                        // one binds. No address-reuse option is set, so binding the same endpoint
                        // twice would fail.
                        CleanupSocket();
                    }
                    catch {}

                    UdpClient udpClient = TryConnnect();
                    if (udpClient != null )
                    {
                        try
                        {
                            // Init calls CleanupSocket, which clears Connected, so the flag must
                            // be set after Init returns. If StartReceive throws, Connected stays
                            // false and the next tick retries.
                            Init(udpClient, bufferSize);
                            Connected = true;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("UDPAsyncSocket error initializing: " + receiveEndPoint + ",   " + ex);
                        }
                    }
                }
            }
        }

        bool Connected
        {
            get { return isConnected; }
            set { isConnected = value; }
        }

        bool isBroadcastSocket = false;
        public bool IsBroadcastSocket
        {
            get { return isBroadcastSocket; }
            private set { isBroadcastSocket = value; }
        }

        /// <summary>
        /// Returns a bound client with its group memberships joined. If binding or joining throws,
        /// it closes the client and returns null, and the next tick retries. Exceptions from the
        /// option calls before the try propagate to the caller instead.
        /// </summary>
        private UdpClient TryConnnect() 
        {
            UdpClient udpClient = new UdpClient();
            Socket socket = udpClient.Client;
            if (IsBroadcastSocket)
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            }
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);
            // Windows only: the control code throws elsewhere, and the socket would never bind.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                socket.IOControl((IOControlCode)SIO_UDP_CONNRESET, new byte[4], null);

            try
            {
                if (receiveEndPoint != null)
                    socket.Bind(receiveEndPoint);
                else
                    socket.Bind(new IPEndPoint(IPAddress.Any, 0));

                // Multicast datagrams sent from this socket may cross at most 16 routers.
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 16);
                foreach (var address in multicastAddresses) 
                {
                    //http://msdn.microsoft.com/en-us/library/x17b5105.aspx
                    MulticastOption mcastOption = new MulticastOption(address);
                    // A MulticastOption built from only a group address joins that group on the
                    // interface the system chooses.
                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, mcastOption);
                }

                Logger.Debug("UDPAsyncSocket Connecting: " + receiveEndPoint);
                Console.WriteLine("UDPAsyncSocket Connecting: " + receiveEndPoint);
                return udpClient;
            }
            catch (Exception) 
            {
                try
                {
                    // Closing here releases the port so the next attempt can bind it.
                    udpClient.Close();
                }
                catch { }
            }
            return null;
        }

        private void Init(UdpClient udpClient, int bufferSize)
        {
            CleanupSocket();
            this.udpClient = udpClient;
            StartReceive();
        }

		/// <summary>
		/// Destructor behavior for this object. Disposes of used resources.
		/// </summary>
		~UDPAsyncSocket()
		{
			Dispose();
		}

		/// <summary>
		/// Cleans up disposable resources used by this object.
		/// </summary>
        public void Dispose()
		{
			// Prevents the finalizer from running Close a second time.
			GC.SuppressFinalize(this);
			Close();
		}

        /// <summary>
        /// Cleansup all disposable resources used by this object, so that references to this object can be freed.
        /// The socket should not be used after this function has been called.
        /// </summary>
        public void Close()
        {
            // Close cannot be undone. Once the timer is disposed no reconnect happens, so this
            // instance stays disconnected.
            reconnectTimer.Elapsed -= new ElapsedEventHandler(reconnectTimer_Elapsed);
            reconnectTimer.Dispose();

            CleanupSocket();
        }

        /// <summary>
        /// Drops the current client. Unless Close was called, the timer rebuilds it within about 5
        /// seconds.
        /// </summary>
        public void Test_CleanupSocket() 
        {
            CleanupSocket();
        }

        /// <summary>
        /// Cleans up disposable resources used by this object.
        /// </summary>
        private void CleanupSocket()
        {
            lock (connectTimerLock)
            {
                // Cleared first so SendAsync stops using the client. The field keeps the closed
                // client until Init replaces it.
                Connected = false;
                try
                {
                    UdpClient udpClientCopy = udpClient;
                    if (udpClientCopy != null)
                    {
                        udpClientCopy.Close();
                    }
                }
                catch { }

                lock (sendQueue)
                {
                    sendQueue.Clear();
                }
            }
        }

        private void StartReceive()
        {
            // Only one receive is outstanding at a time. The next one is posted after the handlers
            // return, so handlers run one at a time and a slow handler delays further receives.
            udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // The local endpoint only fills the ref argument; EndReceive replaces it with the
                // sender's endpoint.
                IPEndPoint ep = (IPEndPoint)udpClient.Client.LocalEndPoint;
                Byte[] receiveBytes = udpClient.EndReceive(ar, ref ep);
                
                // Handler exceptions are swallowed so one failing handler does not stop receiving.
                try
                {
                    //call receive data event
                    if (OnReceiveData != null)
                    {
                        // interfaceIP is always IPAddress.Any here.
                        OnReceiveData(this, receiveBytes, ep, IPAddress.Any);
                    }
                }
                catch { }

                StartReceive();
            }
            catch (SocketException ex)
            {
                OnSocketError(ex.SocketErrorCode, 0);
            }
            catch (Exception ex)
            {
                OnSocketException(ex);
            }
        }

        /// <summary>
        /// Sends synchronously despite the name. While disconnected the data is dropped without
        /// error. A null array throws inside the try and tears the connection down like any other
        /// error.
        /// </summary>
        public void SendAsync(byte[] data, IPEndPoint remoteEndPoint) 
        {
            if (Connected && udpClient != null)
            {
                try
                {
                    udpClient.Send(data, data.Length, remoteEndPoint);
                }
                catch (SocketException ex)
                {
                    OnSocketError(ex.SocketErrorCode, 0);
                }
                catch (Exception e)
                {
                    OnSocketException(e);
                }
            }
        }

        private void OnSocketException(Exception ex)
        {
            Logger.Error("Socket Exception: " + ex.Message);
            CleanupSocket();
        }

        /// <summary>
        /// bytesTransferred is always 0 from the callers shown.
        /// </summary>
        private void OnSocketError(SocketError error, int bytesTransferred)
        {
            string msg = "Socket returned Error: " + error + ",  BytesTransferred = " + bytesTransferred + ", Port=" + receiveEndPoint;
            Logger.Error(msg);
            Console.WriteLine(msg);
            CleanupSocket();
        }
	}

    class SendDataTo
    {
        public byte[] Data { get; private set; }
        public EndPoint RemoteEndPoint { get; private set; }

        public SendDataTo(byte[] data, EndPoint ep) 
        {
            this.Data = data;
            this.RemoteEndPoint = ep;
        }
    }
}
