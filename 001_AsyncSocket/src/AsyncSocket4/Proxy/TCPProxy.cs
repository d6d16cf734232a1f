/*
 * Listens on a port and, for each accepted client, opens a TCPProxyConnection to one fixed
 * destination. Each connection gets a new handler instance created by reflection from the
 * configured type. Connections are held in a list and dropped when the server reports their client
 * socket removed, matched on FromSocket. The count is printed after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using AsyncSocket;

namespace AsyncSocket4.Proxy
{
	public class TCPProxy
	{
		IPEndPoint destination;
		List<TCPProxyConnection> connections = new List<TCPProxyConnection>();
		Type connectionHandlerType = null;

		public TCPProxy(int listenPort, IPEndPoint destination) : this(listenPort, destination, typeof(DefaultProxyConnectionHandler))
		{ }
		
		public TCPProxy(int listenPort, IPEndPoint destination, Type connectionHandlerType)
		{
			this.destination = destination;
			this.connectionHandlerType = connectionHandlerType;

			if (connectionHandlerType == null)
			{
				throw new ArgumentNullException("connectionHandlerType");
			}

			// GetInterfaces includes inherited interfaces. Activator.CreateInstance in the accept
			// handler also needs a public parameterless constructor.
			if (!(connectionHandlerType.GetInterfaces().Contains(typeof(IProxyConnectionHandler))))
			{
				throw new ArgumentException("connectionHandler type must inherit from IProxyConnectionHandler", "connectionHandler");
			}

			var server = new TCPAsyncSocketServer(IPAddress.Any, listenPort);
			server.OnSocketAccept += new OnSocketAcceptDel(Server_OnSocketAccept);
			server.OnSocketRemoval += new OnSocketRemovalDel(Server_OnSocketRemoval);
		}
		void Server_OnSocketAccept(TCPAsyncSocket socket)
		{
			IProxyConnectionHandler connHandler = null;
			if (connectionHandlerType != null)
			{
				// The constructor's interface check means the cast yields a handler, not null.
				connHandler = Activator.CreateInstance(connectionHandlerType) as IProxyConnectionHandler;
			}
			
            connections.Add(new TCPProxyConnection(socket, destination, connHandler));
			Console.WriteLine("Connections: " + connections.Count);
			
		}
		
		void Server_OnSocketRemoval(TCPAsyncSocket socket, string closeReason)
		{
			// ToArray finishes the query before the loop removes items from the list it reads.
			var removeConns = connections.Where( new Func<TCPProxyConnection,bool>( c => c.FromSocket == socket ) ).ToArray();
			foreach(var c in removeConns)
			{
				connections.Remove(c);
			}
			Console.WriteLine("Connections: " + connections.Count);
		}
	}
}
