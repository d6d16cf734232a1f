using System;
using System.Collections.Generic;
using System.Linq;
using AsyncSocket;
using WCF_IPProxyService;
using System.Net;
namespace TurboProxyService
{
	public class RepeaterProxySocket: IDisposable
	{
		readonly UDPAsyncSocket socket;
		readonly IPEndPoint repeater;
		readonly IEnumerable<IPEndPoint> otherEndpoints;

		public RepeaterProxySocket(IPEndPoint repeater, params IPEndPoint[] otherEndpoints)
		{
			if (repeater == null)
				throw new ArgumentNullException("repeater");
			if (otherEndpoints == null)
				throw new ArgumentNullException("otherEndpoints");
			// A null entry is rejected up front because the receive handler calls Equals on every
			// entry.
			if(otherEndpoints.Any(s => s == null))
				throw new ArgumentNullException("otherEndpoints index");

			this.repeater = repeater;
			// Copied from the params array, so later changes to the caller's array do not change
			// routing.
			this.otherEndpoints = new List<IPEndPoint>(otherEndpoints);

			socket = new UDPAsyncSocket(repeater.Port);
			socket.OnReceiveData += socket_OnReceiveData;
		}

		private void socket_OnReceiveData(UDPAsyncSocket asyncSocket, byte[] data, IPEndPoint remoteEndPoint, IPAddress interfaceIP)
		{
			if (remoteEndPoint == null)
				return;


			if (otherEndpoints.Any(s => s.Equals(remoteEndPoint)))
			{
				// this data is from one of the proxy endpoints, send it to the repeater
				Console.WriteLine("Client " + data.Length + "b " + remoteEndPoint + "\t->\t" + repeater);
				socket.SendAsync(data, repeater);
				return;
			}

			// any other data is from a client. Forward it to all the other proxy endpoints
			foreach (var otherEndpoint in otherEndpoints.Where(s => !s.Address.Equals(IPAddress.None)))
			{
				// A sender that is not listed, normally the repeater, has its data copied to each
				// gateway. Endpoints with address None are skipped, so with no second gateway only
				// the loopback gateway gets the copy.
				Console.WriteLine("REPEATER: " + data.Length + "b " + remoteEndPoint + "\t->\t" + otherEndpoint);
				socket.SendAsync(data, otherEndpoint);
			}
		}

		public void Dispose()
		{
			socket.OnReceiveData -= socket_OnReceiveData;
			socket.Dispose();
		}
	}

	public class CalviriaVoiceProxySocket: IDisposable
	{
		/// <summary>
		/// Repeater voice uses 30012 for slot 1 and 30014 for slot 2; the local gateway's voice
		/// endpoint is loopback 40012 for both slots.
		/// </summary>
		private const int VoicePort1 = 30012;
		private const int VoicePort2 = 30014;
		private const int RepeatedVoicePort = 40012;
		readonly UDPAsyncSocket slot1Socket;
		readonly UDPAsyncSocket slot2Socket;
		readonly IPAddress repeaterAddress;
		readonly IPAddress gw2Address;
		readonly IPEndPoint LocalVoiceEndpoint;
		/// <summary>
		/// Decides which repeater slot's voice the slot 1 handler copies to the local gateway.
		/// </summary>
		private readonly CalviriaProxySlot slot;

		public CalviriaVoiceProxySocket(CalviriaProxySlot slot, IPAddress repeaterEndpoint, IPAddress gw2Endpoint)
		{
			if (repeaterEndpoint == null)
				throw new ArgumentNullException("repeaterEndpoint");
			if (gw2Endpoint == null)
				throw new ArgumentNullException("gw2Endpoint");

			repeaterAddress = repeaterEndpoint;
			gw2Address = gw2Endpoint;
			this.slot = slot;
			LocalVoiceEndpoint = new IPEndPoint(IPAddress.Loopback, RepeatedVoicePort);

			slot1Socket = new UDPAsyncSocket(VoicePort1);
			slot2Socket = new UDPAsyncSocket(VoicePort2);
			slot1Socket.OnReceiveData += slot1Socket_OnReceiveData;
			slot2Socket.OnReceiveData += slot2Socket_OnReceiveData;
		}

		/// <summary>
		/// A sender on source port 30014 that is not the second gateway counts as the repeater. Its
		/// voice is copied to the second gateway, unless that is None, and to the local gateway.
		/// Packets matching none of the three tests are dropped.
		/// </summary>
		private void slot2Socket_OnReceiveData(UDPAsyncSocket asyncSocket, byte[] data, IPEndPoint remoteEndPoint, IPAddress interfaceIP)
		{
			Console.WriteLine("Slot 2 rx from " + remoteEndPoint);

			if (!remoteEndPoint.Address.Equals(gw2Address) && remoteEndPoint.Port == VoicePort2)
			{
				// from repeater, forward to everyone
				Console.WriteLine(data.Length + "b Slot2 from repeater " + remoteEndPoint + "\t->\t" + repeaterAddress + ":" + VoicePort2);

				if(!gw2Address.Equals(IPAddress.None))
					slot2Socket.SendAsync(data, new IPEndPoint(gw2Address, VoicePort2));

				slot2Socket.SendAsync(data, new IPEndPoint(IPAddress.Loopback, RepeatedVoicePort));

			}
			else if (remoteEndPoint.Address.Equals(IPAddress.Loopback) && remoteEndPoint.Port == RepeatedVoicePort)
			{
				// The local gateway picks slot 2 by sending to this socket, and its data goes to
				// the repeater's port 30014.
				Console.WriteLine(data.Length + "b Slot2 Local " + remoteEndPoint + "\t->\t" + repeaterAddress + ":" + VoicePort2);
				slot2Socket.SendAsync(data, new IPEndPoint(repeaterAddress, VoicePort2));
			}
			else if (remoteEndPoint.Address.Equals(gw2Address) && remoteEndPoint.Port == VoicePort2)
			{
				// from GW2, forward to repeater
				Console.WriteLine(data.Length + "b Slot2 from gw2 " + remoteEndPoint + "\t->\t" + repeaterAddress + ":" + VoicePort2);

				slot2Socket.SendAsync(data, new IPEndPoint(repeaterAddress, VoicePort2));
			}
		}

		private void slot1Socket_OnReceiveData(UDPAsyncSocket asyncSocket, byte[] data, IPEndPoint remoteEndPoint, IPAddress interfaceIP)
		{
			Console.WriteLine("Slot 1 rx from " + remoteEndPoint);

			// Local gateway traffic reaching this socket always goes to the repeater's slot 1
			// port, whatever slot is configured.
			if (remoteEndPoint.Address.Equals(IPAddress.Loopback) && remoteEndPoint.Port == RepeatedVoicePort)
			{
				// from local, forward to repeater
				Console.WriteLine(data.Length + "b rx from " + remoteEndPoint + "\t->\t" + repeaterAddress + ":" + VoicePort1);

				slot1Socket.SendAsync(data, new IPEndPoint(repeaterAddress, VoicePort1));

			}
			else if (remoteEndPoint.Address.Equals(gw2Address) && remoteEndPoint.Port == VoicePort1)
			{
				// from GW2, forward to repeater
				Console.WriteLine(data.Length + "b rx from " + remoteEndPoint + "\t->\t" + repeaterAddress + ":" + VoicePort1);

				slot1Socket.SendAsync(data, new IPEndPoint(repeaterAddress, VoicePort1));
			}
			else if (!remoteEndPoint.Address.Equals(gw2Address))
			{
				// NOT from GW2

				// send to VIRTUAL GW for re-sync
				if (slot == CalviriaProxySlot.Slot2 && remoteEndPoint.Port == VoicePort2)
				{
					// Repeater voice reaches the local gateway only for the configured slot. With
					// Slot2, a packet from source port 30014 is re-sent from the slot 2 socket, so
					// it leaves from 30014 again; with Slot1, one from 30012 leaves from 30012.
					Console.WriteLine(data.Length + "b SLOT2 " + remoteEndPoint + "\t->\t" + IPAddress.Loopback + ":" + RepeatedVoicePort);

					slot2Socket.SendAsync(data, new IPEndPoint(IPAddress.Loopback, RepeatedVoicePort));
				}
				else if (slot == CalviriaProxySlot.Slot1 && remoteEndPoint.Port == VoicePort1)
				{
					Console.WriteLine(data.Length + "b SLOT1 " + remoteEndPoint + "\t->\t" + IPAddress.Loopback + ":" + RepeatedVoicePort);

					slot1Socket.SendAsync(data, new IPEndPoint(IPAddress.Loopback, RepeatedVoicePort));
				}


				// Every packet not from the second gateway is also copied to the second gateway's
				// port 30012. It is sent from the socket that matches the sender's port: a packet
				// from repeater:30014 leaves our 30014, and one from :30012 leaves 30012.
				if (!gw2Address.Equals(IPAddress.None))
				{
					// forward to the real GW2
					if (remoteEndPoint.Port == VoicePort1)
					{
						Console.WriteLine(data.Length + "b rx from " + remoteEndPoint + " forwarded from " + VoicePort1 + "\t->\t" + gw2Address + ":" + VoicePort1);

						// from repeater, forward to GW2
						slot1Socket.SendAsync(data, new IPEndPoint(gw2Address, VoicePort1));
					}
					else
					{
						// Any source port other than 30012 takes this branch, not just 30014.
						Console.WriteLine(data.Length + "b rx from " + remoteEndPoint + " forwarded from " + VoicePort2 + "\t->\t" + gw2Address + ":" + VoicePort1);

						// from repeater, forward to GW2
						slot2Socket.SendAsync(data, new IPEndPoint(gw2Address, VoicePort1));
					}
				}

			}
		}

		public void Dispose()
		{
			slot1Socket.OnReceiveData -= slot1Socket_OnReceiveData;
			slot2Socket.OnReceiveData -= slot2Socket_OnReceiveData;
			slot2Socket.Dispose();
			slot1Socket.Dispose();
		}
	}
}
