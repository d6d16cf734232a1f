/*
 * Accepts TCP clients on one address and port, wraps each in a TCPAsyncSocket and keeps it in a
 * locked list. The constructor starts listening, starts a 5-second timer and issues the first
 * asynchronous accept, and each accept callback issues the next. A socket leaves the list when it
 * raises OnClose, when the timer finds it disconnected, or when RemoveSocket is called.
 * OnSocketRemoval is raised once for each removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Timers;

using ValneTia.Logging;

namespace AsyncSocket
{
	public class TCPAsyncSocketServer : IDisposable
	{
		public event OnSocketAcceptDel OnSocketAccept;
		public event OnSocketRemovalDel OnSocketRemoval;
		
		private TcpListener listener;
		
		/// <summary>
		/// Guarded by locking the list itself; GetAllClients hands out a copy, so callers can
		/// iterate while sockets are added or removed.
		/// </summary>
		private List<TCPAsyncSocket> connectedSockets = new List<TCPAsyncSocket>();
		
		private Timer timer = new Timer();
		
		/// <summary>
		/// Set before each BeginAcceptSocket and cleared only when that call throws, which tells
		/// the timer to restart accepting.
		/// </summary>
		private bool isAcceptingFlag = false;
		
		public TCPAsyncSocketServer(IPAddress address, int port)
		{
			this.listener = new TcpListener(address, port);
			listener.Start();
			
			timer.Interval = 5000; //Check every 5 seconds
			timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
			timer.Start();
			AcceptSocket();
		}
		~TCPAsyncSocketServer()
		{
			Dispose();
		}
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			// Closing the listening socket makes a pending accept fail inside EndAcceptSocket, and
			// the callback's catch swallows that.
			this.listener.Server.Close();
		}
		
		public TCPAsyncSocket[] GetAllClients()
		{
			lock(this.connectedSockets)
			{
                return this.connectedSockets.ToArray();
			}
		}
		
		private void AcceptSocket()
		{
			try
			{
				isAcceptingFlag = true;
				listener.BeginAcceptSocket(AcceptSocketCallback, listener);
			}
			catch
			{
				isAcceptingFlag = false;
			}
		}
		
		private void AcceptSocketCallback(IAsyncResult ar)
		{
			TcpListener listener = (TcpListener)ar.AsyncState;
			// The finally re-arms accepting even when EndAcceptSocket or the wrapping of the new
			// socket throws, so one failed accept does not end the loop.
			try
			{
				try
				{
					Socket socket = listener.EndAcceptSocket(ar);
					AcceptSocketSuccess(socket);	
				}
				catch
				{
					//If called for a server teardown, we may not catch this event
				}
			}
			finally
			{
				//Continue accepting connections
				AcceptSocket();
			}
		}
		
		private void AcceptSocketSuccess(Socket acceptedSocket)
		{
			// Each client gets its own LinkedListStream as its receive buffer; SocketConnection
			// casts ReceiveStream back to this type.
			var asyncSocket = new TCPAsyncSocket( acceptedSocket, 10000, new LinkedListStream() );
			// Routes a socket's own close into RemoveSocket, so it leaves the list and
			// OnSocketRemoval is raised.
			asyncSocket.OnClose += new Action<TCPAsyncSocket, string>(asyncSocket_OnClose);

			lock (connectedSockets)
			{
				this.connectedSockets.Add(asyncSocket);
			}
			
			//Raise Event
			try
			{
				// Copying the event to a local keeps a handler that unsubscribes after the null
				// check from causing a null call; handler exceptions are swallowed so they cannot
				// stop the accept loop.
				var e = this.OnSocketAccept;
				if (e != null)
				{
					e(asyncSocket);
				}
			}
			catch
			{
			}
		}
		
		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				RemoveDisconnectedSockets();
			}
			catch
			{
			}
		
			//Reinitialize accepting connections if it has stoped, for some reason
			if (!isAcceptingFlag)
			{
				AcceptSocket();
			}
		}
		
		private void asyncSocket_OnClose(TCPAsyncSocket asyncSocket, string closeReason)
		{
			RemoveSocket(asyncSocket, closeReason);
		}
		
		//Called by expired timer
		private void RemoveDisconnectedSockets()
		{
			// Works on a copy because RemoveSocket changes the list during the loop.
			TCPAsyncSocket[] sockArray = this.connectedSockets.ToArray();
			
			for(var i = 0; i < sockArray.Length; ++i)
			{
				var sock = sockArray[i];
				if (!sock.Connected)
				{
					RemoveSocket(sock, "TCPAsyncSocketServer.RemoveDisconnectedSockets()");
				}
			}
		}

		/// <summary>
		/// The Contains check under the lock lets only the first caller act. If closing the socket
		/// re-enters this method through OnClose, the second call finds it gone and returns without
		/// a second event.
		/// </summary>
		public void RemoveSocket(TCPAsyncSocket socket, string closeReason)
		{
			bool removed = false;
			lock(connectedSockets)
			{
				if (this.connectedSockets.Contains(socket))
				{
					this.connectedSockets.Remove(socket);
					removed = true;
				}
			}
			
			if (removed)
			{
				if (socket.Connected)
				{
					socket.Close(closeReason);
				}

				//Event
				try
				{
					var e = this.OnSocketRemoval;
					if (e != null)
					{
						e(socket, closeReason);
					}
				}
				catch
				{
				}
			}
		}
	}
}
