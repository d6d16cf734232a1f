using System;
using System.Collections.Generic;
using System.Linq;
using CustomSerializer;
using System.Net;
using System.Net.Sockets;

namespace AsyncSocket
{
	/// <summary>
	/// Accepts clients, pairs each socket with a SocketConnection, pings idle connections and
	/// closes silent ones.
	/// </summary>
	public class SocketListener
	{
		public delegate void OnClientConnectDel( SocketConnection s );
		public delegate void OnClientDisconnectDel( SocketConnection s, string closeReason );
		public event OnClientConnectDel OnClientConnect;
		public event OnClientDisconnectDel OnClientDisconnect;

		TCPAsyncSocketServer server;

		
		//Timed out object we will remove
		TaskTimer timer;
		
		private PairHash<TCPAsyncSocket,SocketConnection> hash = new PairHash<TCPAsyncSocket, SocketConnection>();
		
		//Share stop watches needs for transmitting clean connection pings
		private TimeSpan disconnectIfNoRecv = TimeSpan.FromSeconds(10);
		private TimeSpan transmitPingRate = TimeSpan.FromSeconds(3);

		//Used to get a dynamic list of connections, once updated
		private SocketConnection[] tempConnectionList = new SocketConnection[0];
		
		//Handels registering objects and delegates
		ObjedrabeLioer objDispatcher = new ObjedrabeLioer();

		public SocketListener(TimeSpan disconnectIfNoRecv, TimeSpan transmitPing)
		{
			this.disconnectIfNoRecv = disconnectIfNoRecv;
			this.transmitPingRate = transmitPing;
		}
		
		
		public int Port {get;private set;}
		public void Start(int port)
		{
			Port = port;
			// A restart drops the old server and its handlers. Entries already in hash stay.
			if (server != null)
			{
				server.Dispose();
				server.OnSocketAccept -= new OnSocketAcceptDel(server_OnSocketAccept);
				server.OnSocketRemoval -= new OnSocketRemovalDel(server_OnSocketRemoval);
				server = null;
			}
			
			//Setup Server
			server = new TCPAsyncSocketServer( IPAddress.Any, port );
			server.OnSocketAccept += new OnSocketAcceptDel(server_OnSocketAccept);
			server.OnSocketRemoval += new OnSocketRemovalDel(server_OnSocketRemoval);
			
			//Set clean connections timeout
			if (timer == null)
			{
				// Created once and kept across restarts. With a 3000 ms period, a 10 s receive
				// timeout closes a client between 10 and 13 s after its last receive.
				timer = new TaskTimer(CheckConnectionsTimer, 3000);	//check every 3 seconds
			}
		}
		
		void server_OnSocketAccept(TCPAsyncSocket socket) 
		{
			var sockconn = new SocketConnection(socket, disconnectIfNoRecv, transmitPingRate);
			
			//Add socket to hash
			hash.Add(socket, sockconn);
			sockconn.OnReceiveMessage += new OnReceiveMessageDel(sockconn_OnReceiveMessage);

			//Update connection list
			UpdateConnectionList();
			
			//Notify new connection
			if (OnClientConnect != null) OnClientConnect(sockconn);
		}
		
		void server_OnSocketRemoval(TCPAsyncSocket socket, string closeReason) 
		{
			var sockconn = hash.Get(socket);

			if (sockconn != null)
			{
				sockconn.OnReceiveMessage -= new OnReceiveMessageDel(sockconn_OnReceiveMessage);
				hash.Remove(sockconn);

				UpdateConnectionList();
				
				if (OnClientDisconnect != null) OnClientDisconnect(sockconn, closeReason);
			}
		}

		public void CloseClientSocket(SocketConnection sockconn, string closeReason)
		{
			var socket = hash.Get(sockconn);
			if (socket != null)
			{
				server.RemoveSocket(socket, closeReason);
			}
		}
		
		/// <summary>
		/// Builds a new array and swaps the reference under lock, so readers never see a list being
		/// changed.
		/// </summary>
		private void UpdateConnectionList()
		{
			var tempList = new List<SocketConnection>();
			foreach( var s in server.GetAllClients() )
			{
				var sockconn = hash.Get(s);
				if (sockconn != null)
				{
					tempList.Add(sockconn);
				}
			}
			
			lock(this)
			{
				tempConnectionList = tempList.ToArray();
			}
		}
		
		//Register an object type
		//whenever you register an object type, you get a callback
		//whenever an object of the same type is received
		public void RegisterObject<T>(OnReceiveMessageDel<T> del)
		{
			objDispatcher.RegisterObject<T>(del, true);
		}
		public void RegisterObject<T>(OnReceiveMessageDel<T> del, bool callAsync)
		{
			objDispatcher.RegisterObject<T>(del, callAsync);
		}

		
		public SocketConnection[] GetActiveConnections()
		{
			lock(this)
			{
				// The snapshot array is shared, not copied. Later updates replace it rather than
				// modify it.
				return tempConnectionList;
			}
		}
		
		/// <summary>
		/// Overridable gates. By default every object is allowed. Returning false drops the object
		/// without notice.
		/// </summary>
		public virtual bool AllowReceiveObject( SocketConnection sockconn, Object msg)
		{
			return true;
		}
		
		public virtual bool AllowSendObject( SocketConnection sockconn, Object msg)
		{
			return true;
		}


		~SocketListener()
		{
			Dispose();
		}
		
		//Cleanup objects
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			if (server != null) server.Dispose();
			
			hash.Clear();
		}
		
		private void CheckConnectionsTimer()
		{
			//Get a hash list to disconnect
			List<SocketConnection> listToDisconnect = new List<SocketConnection>();
			
			foreach( var connKVP in GetActiveConnections())
			{
				var sockconn = connKVP;
				
				//First Check if we havent recieved a packet in a while
				if (this.disconnectIfNoRecv.TotalSeconds >= 1.0)
				{
					if ( (DateTime.UtcNow.Subtract(sockconn.LastRx) >= sockconn.DisconnectIfNoRecv))
					{
						//Add sockconn to disconnect list
						listToDisconnect.Add(sockconn);
					}
				}
				
				//If we havent sent packets in a while, then we send pings
				if (this.transmitPingRate.TotalSeconds >= 1.0)
				{
					if ( (DateTime.UtcNow.Subtract(sockconn.LastTx) >= sockconn.TransmitPingRate))
					{
						sockconn.SendPing();
					}
				}
				
			}
			
			
			//Get the lists to close
			foreach(var c in listToDisconnect)
			{
				var sockconn = c;
				var asyncSocket = hash.Get(sockconn);
				if (asyncSocket != null)
				{
					asyncSocket.Close("SocketLister: TimedOut, no data");
				}
			}
		}

		//Handles the dispatch of objects
		void sockconn_OnReceiveMessage(SocketConnection sockconn,object obj, PacketHeader header, byte[] data)
		{
			Type objType = obj.GetType();
			if (this.AllowReceiveObject(sockconn, obj))
			{
				objDispatcher.DispatchObject(sockconn,obj, header, data);
			}
		}
		
		//This sends a library based object to the client
		public void SendObjectTo(SocketConnection sockconn, Object obj)
		{
			//Entry Point !
			if (this.AllowSendObject(sockconn, obj) == true)
			{
				sockconn.SendObject(obj);
			}
		
		}
		public void SendObjectTo( SocketConnection[] sockconn, Object obj)
		{
			foreach(var c in sockconn)
			{
				//Entry Point !
				if (this.AllowSendObject(c, obj) == true)
				{
					c.SendObject(obj);
				}
			}
		}
		/// <summary>
		/// Uses the current snapshot, so clients accepted during the loop do not receive this
		/// object.
		/// </summary>
		public void SendObjectToAll( Object obj )
		{
			foreach(var c in GetActiveConnections())
			{
				//Entry Point !
				if (this.AllowSendObject(c, obj))
				{
					c.SendObject(obj);
				}
			}
		}
		
	}
}
