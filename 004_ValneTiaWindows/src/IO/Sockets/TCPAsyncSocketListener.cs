using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using ValneTia.IO.Sockets;
using ValneTia.IO.Streaming;
using System.Diagnostics;
using System.Timers;

namespace ValneTia.Windows.IO.Sockets
{
    /// <summary>
    /// Provides an asynchronous socket server.
    /// </summary>
    public class TCPAsyncSocketListener : ISocketServer, IDisposable
    {
        private bool isDisposed; // determines whether the listener has been disposed or not
        private bool isListening; // indicates whether the socket servers is listening or not
        private TcpListener listener; // the listener that will be responsible for waiting for client connections
        private List<ISocket> connectedSockets; // the collection of connected sockets
        private Timer timer; // sweeps through the connected sockets to ensure that they are still connected
        /// <summary>
        /// Set before each BeginAcceptSocket and cleared only when that call throws. The timer uses
        /// it to restart accepting.
        /// </summary>
        private bool isAcceptingFlag; // indicates whetehr the server is currently accepting a new connection

        /// <summary>
        /// This event is raised when a new socket has been connected.
        /// </summary>
        public event OnAsyncSocketEventDel OnSocketAccept;

        /// <summary>
        /// This event is raised when a socket that has previously been accepted has disconnected.
        /// </summary>
        public event OnAsyncSocketEventDel OnSocketRemoval;

        /// <summary>
        /// Creates a new async TCP socket listener.
        /// </summary>
        public TCPAsyncSocketListener()
        {
            connectedSockets = new List<ISocket>();
            isAcceptingFlag = false;

            // System.Timers.Timer raises Elapsed on thread-pool threads, so sweeps can overlap
            // accept and close callbacks. That is why the socket list is locked.
            timer = new Timer();
            // Interval is 5000 ms, so dead sockets are swept and a stalled accept is retried every
            // 5 seconds.
            timer.Interval = 5000;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
        }

        /// <summary>
        /// Sets the socket server to begin listening to client connections.
        /// </summary>
        /// <param name="endpoint">The local endpoint to listen to.</param>
        public void StartListening(ValneTia.Networking.IPEndPoint endpoint)
        {
            if (isDisposed) throw new ObjectDisposedException("SocketClient");
            // Calling this again restarts the listener on the new endpoint.
            if (isListening) StopListening();

            isListening = true;
            // IPAddress.Parse accepts only literal addresses and throws FormatException for host
            // names.
            IPAddress addr = IPAddress.Parse(endpoint.Address);
            IPEndPoint localEP = new IPEndPoint(addr, endpoint.Port);

            listener = new TcpListener(localEP);
            listener.Start();
            timer.Start();

            AcceptSocket();
        }

        /// <summary>
        /// Stops listening to any further connections from clients.
        /// </summary>
        public void StopListening()
        {
            if (isListening)
            {
                // Stopping completes any pending accept with an exception. The callback then
                // re-arms on a stopped listener, which throws, so the flag is cleared. With the
                // timer stopped, nothing retries.
                if (listener != null) listener.Stop();
                timer.Stop();
                isListening = false;
            }
        }

        /// <summary>
        /// Waits for the next connection from a client.
        /// </summary>
        private void AcceptSocket()
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocketServer");

            try
            {
                isAcceptingFlag = true;
                // Any failure to begin an accept is swallowed here and retried by the timer.
                listener.BeginAcceptSocket(new AsyncCallback(AcceptSocketCallback), listener);
            }
            catch
            {
                isAcceptingFlag = false;
            }
        }

        /// <summary>
        /// The accept socket callback method.
        /// </summary>
        /// <param name="ar">The results of the async operation.</param>
        private void AcceptSocketCallback(IAsyncResult ar)
        {
            if (isDisposed) return;

            // Uses the listener passed at BeginAcceptSocket, so the accept ends on the instance
            // that started it even after StartListening replaces the field.
            TcpListener socketListener = (TcpListener)ar.AsyncState;

            try
            {
                Socket accepted = socketListener.EndAcceptSocket(ar);
                AcceptSocketSuccess(accepted);
            }
            catch
            {
            }
            finally
            {
                // Re-armed in finally so that one failed accept does not end the accept loop.
                if (!isDisposed) AcceptSocket();
            }
        }

        /// <summary>
        /// This methods handles the socket connection once the client has connected successfully.
        /// </summary>
        /// <param name="acceptedSocket">The socket that was accepted.</param>
        private void AcceptSocketSuccess(Socket acceptedSocket)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocketServer");

            TCPAsyncSocket asyncSocket = new TCPAsyncSocket(acceptedSocket, 10000, new LinkedListStream());
            asyncSocket.Closed += new OnAsyncSocketEventDel(asyncSocket_OnClose);

            // Closed is attached before the socket is listed. A socket that closes in between is
            // not found by RemoveSocket and stays listed until the sweep finds it disconnected.
            lock (connectedSockets)
            {
                connectedSockets.Add(asyncSocket);
            }

            // Raised outside the lock so handlers can call GetAllClients or RemoveSocket. Handler
            // exceptions only reach debug output.
            if (OnSocketAccept != null) 
                try
                {
                    OnSocketAccept(asyncSocket);
                }
                catch (Exception error)
                {
                    Debug.WriteLine("Hidden Error: " + error.Message);
                    Debug.WriteLine(error.StackTrace);
                }
        }

        /// <summary>
        /// The event handler for the timer. Periodically removes disconnected sockets and resumes accepting connections.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocketServer");

            try
            {
                RemoveDisconnectedSockets();
            }
            catch (Exception err)
            {
                Debug.WriteLine("Hidden Error: " + err.Message);
                Debug.WriteLine(err.StackTrace);
            }

            // Restarts accepting if the last BeginAcceptSocket failed.
            if (!isAcceptingFlag)
                AcceptSocket();
        }

        /// <summary>
        /// The event handler for a closed socket. Removes the socket from the collection.
        /// </summary>
        private void asyncSocket_OnClose(ISocket asyncSocket)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocketServer");

            RemoveSocket(asyncSocket);
        }

        /// <summary>
        /// Sweeps the connect collection looking  for disconnected sockets.
        /// Disconnected sockets are removed from the collection.
        /// </summary>
        private void RemoveDisconnectedSockets()
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocketServer");

            ISocket[] connected;

            // Iterates a snapshot because RemoveSocket changes the list.
            connected = connectedSockets.ToArray();

           for (int i = 0; i < connected.Length; i++)
           {
                if (!connected[i].Connected)
                    RemoveSocket(connected[i]);
            }
        }

        /// <summary>
        /// Gets an array of all the clients that are currently connected.
        /// </summary>
        /// <returns>An array of all the clients that are currently connected. If no clients are connected then the array is empty.</returns>
        public ISocket[] GetAllClients()
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocketServer");

            lock (connectedSockets)
            {
                return connectedSockets.ToArray();
            }
        }

        /// <summary>
        /// Removes the specified connection from the socket server. If the connection is connected, it is closed.
        /// </summary>
        /// <param name="socket">The socket to remove.</param>
        public void RemoveSocket(ISocket socket)
        {
            if (isDisposed) throw new ObjectDisposedException("TCPAsyncSocketServer");

            bool removed = false;

            lock (connectedSockets)
            {
                // The decision to remove is made under the lock, so only one caller sees removed
                // as true.
                if (connectedSockets.Contains(socket))
                {
                    connectedSockets.Remove(socket);
                    removed = true;
                }
            }

            if (removed)
            {
                // If closing raises Closed, the re-entrant call finds the socket already gone.
                // OnSocketRemoval therefore fires once per socket.
                if (socket.Connected) socket.Close();

                if (OnSocketRemoval != null)
                {
                    try
                    {
                        OnSocketRemoval(socket);
                    }
                    catch (Exception err)
                    {
                        Debug.WriteLine("Hidden Error: " + err.Message);
                        Debug.WriteLine(err.StackTrace);
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets the local end point the socket server is listening on.
        /// </summary>
        public ValneTia.Networking.IPEndPoint LocalEndPoint
        {
            get {
                // Valid only after StartListening has created the listener.
                IPEndPoint m_local = (IPEndPoint)listener.LocalEndpoint;
                return new ValneTia.Networking.IPEndPoint(m_local.Address.ToString(), m_local.Port);
            }
        }

        /// <summary>
        /// Releases the unmanaged recourses consumed by the server socket.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    timer.Stop();
                    timer.Dispose();
                    if (listener != null) listener.Server.Close();

                    ISocket[] sockets;
                    lock (connectedSockets)
                    {
                        sockets = connectedSockets.ToArray();
                        connectedSockets.Clear();
                    }
                    foreach (ISocket s in sockets)
                    {
                        TCPAsyncSocket t = s as TCPAsyncSocket;
                        if (t != null) t.Closed -= new OnAsyncSocketEventDel(asyncSocket_OnClose);
                        if (s.Connected) s.Close();
                    }
                }
            }

            // Set even on repeat calls, which then do nothing more. Every later public call throws
            // ObjectDisposedException.
            isDisposed = true;
        }

        /// <summary>
        /// Releases the unmanaged resources consumed by the server socket.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
