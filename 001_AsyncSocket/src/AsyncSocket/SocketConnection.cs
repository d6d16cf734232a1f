using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace AsyncSocket
{
	/// <summary>
	/// Pairs a TCPAsyncSocket with receive and transmit timestamps and a request/response model
	/// keyed by a 16-bit header id.
	/// </summary>
	public class SocketConnection : IDisposable
	{
		public event OnReceiveMessageDel OnReceiveMessage;
		public TCPAsyncSocket AsyncSocket {get;private set;}
		
		//When the last tx/rx was
		public DateTime LastRx {get;private set;}
		public DateTime LastTx {get;private set;}
		
		//Dont get or set, used to compare with last transmit / receive time
		public TimeSpan DisconnectIfNoRecv { get; set; }
		public TimeSpan TransmitPingRate { get; set; }

		public SocketConnection(TCPAsyncSocket asyncSocket, TimeSpan DisconnectIfNoRecv, TimeSpan TransmitPingRate)
		{
			if (asyncSocket == null)
				throw new ArgumentNullException();
			
			this.AsyncSocket = asyncSocket;
			this.LastRx = DateTime.UtcNow;
			this.LastTx = DateTime.UtcNow;
			this.DisconnectIfNoRecv = DisconnectIfNoRecv;
			this.TransmitPingRate = TransmitPingRate;
			asyncSocket.OnReceiveData += new OnAsyncSocketEventDel(asyncSocket_OnReceiveData);
		}
		~SocketConnection()
		{
			Dispose();
		}
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			// Unsubscribe before disposing so the socket no longer calls back into this
			// connection.
			AsyncSocket.OnReceiveData -= new OnAsyncSocketEventDel(asyncSocket_OnReceiveData);
			AsyncSocket.Dispose();
		}
		
		//Keeps track of actions that need Wait/Response model
		ushort uidCounter = 0;
		Dictionary<UInt16, WaitEvent> waitEvents = new Dictionary<ushort, WaitEvent>();
		public int idx = 0;
		
		//Assigns the wait event response number
		ushort GetHeaderId()
		{
			lock(this)
			{
				// Ids run 1..65533 and then wrap to 0. For example, 65533 + 1 = 65534 % 65534 = 0.
				// Neither 65534 nor 65535 is ever produced, so a request never carries the ping
				// uid 65535.
				uidCounter = (ushort)((uidCounter + 1) % 65534);
				return uidCounter;
			}
		}

		public bool Closed
		{
			get { return !this.AsyncSocket.Connected; }
		}
		
		public IPEndPoint LocalEndPoint
		{
			get
			{ 
				if (this.AsyncSocket.Connected)
				{
					return (IPEndPoint)this.AsyncSocket.Socket.LocalEndPoint;
				}
				else
				{	//return something backup
					return new IPEndPoint(0, 0);
				}
			}
		}
		public IPEndPoint RemoteEndPoint
		{
			get
			{
				if (this.AsyncSocket.Connected)
				{
					return (IPEndPoint)this.AsyncSocket.Socket.RemoteEndPoint;
				}
				else
				{	//return something backup
					return new IPEndPoint(0, 0);
				}
			}
		}
		
		public void SendPing()
		{
			var h = new PacketHeader()
			{
				DataFormat = PACKET_DATA_FORMAT.PING,
				MagicNumber = 28527,
				uid = 65535,
				Length = 0,
				checksum = (UInt32)((byte)PACKET_DATA_FORMAT.PING + 0 + 65535),
			};
			byte[] headerBa = SocketUtil.GetBytesFromPacketHeader(h);
			AsyncSocket.SendAsync(headerBa);
			LastTx = DateTime.UtcNow;
		}
		
		public void SendObject(Object obj)
		{
			SendObject(obj, GetHeaderId(), false);
		}

		public void SendObject(Object replyObj, UInt16 headerId, bool isReply)
		{
			if (!this.Closed)
			{
				// The lock keeps encoding, the SendAsync call and the LastTx update of concurrent
				// senders from interleaving.
				lock(this)
				{
					//Lets use the encoding helper class for this one
					byte[] ba = TurboVUiProtocol.ToBytes(replyObj, headerId, isReply);
					AsyncSocket.SendAsync(ba);
					LastTx = DateTime.UtcNow;
				}
			}
		}

		//wait for the server to respond (at most timeout) waiting on an object response
		//the server will know to return the process to this client, because in the header is the client uique ID (UID)
		public Object SendObjectToServerWait(Object obj, TimeSpan timeout) 
		{
			ushort headerId = GetHeaderId();
			
			//Remove corresponding headerId packet to makesure there isnt an overlap
			RemoveWaitEvent(headerId);

			var evt = new WaitEvent();
			lock(waitEvents)
			{
				// Registered before sending, so a fast reply cannot arrive before the event
				// exists.
				waitEvents[headerId] = evt;
			}

			SendObject(obj, headerId, false);

			// On timeout Data was never set, so the method returns null.
			bool retVal = evt.Wait(timeout);
			
			object retData = evt.Data;
			
			RemoveWaitEvent(headerId);
			
			return retData;
		}
		
		void RemoveWaitEvent(ushort headerId)
		{
			lock(waitEvents)
			{
				if (waitEvents.ContainsKey(headerId))
				{
					var evt = waitEvents[headerId];
					evt.SetData(null);
					waitEvents.Remove( headerId );
				}
			}
		}
		
		void asyncSocket_OnReceiveData(TCPAsyncSocket asyncSocket)
		{
			if ( !Closed)
			{
				LastRx = DateTime.UtcNow;
				
				//If the receiveStream becomes too large we need to close
				if (asyncSocket.ReceiveStream.Length > 100000)
				{
					asyncSocket.Close("SocketConnection: ReceiveStreamToLarge");
					throw new Exception("Too much data in buffer");
				}
				
				var packets = TurboVUiProtocol.DecodePackets((LinkedListStream)asyncSocket.ReceiveStream);
				foreach( var decObj in packets)
				{
					lock(waitEvents)
					{
						// Any decoded packet whose uid matches a pending wait completes it. The
						// reply flag is not checked, and the message is still raised to
						// OnReceiveMessage.
						if (waitEvents.ContainsKey(decObj.Header.uid))
						{
							var evt = waitEvents[decObj.Header.uid];
							evt.SetData(decObj.Object);
						}
					}
					
					if (OnReceiveMessage != null)
					{
						this.OnReceiveMessage(this, decObj.Object, decObj.Header, decObj.Data);
					}
					
				}
			}
		}
	}
}
