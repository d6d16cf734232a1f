/*
 * Relays a Calviria repeater's UDP traffic for both timeslots between the repeater, a local
 * gateway on loopback and an optional second gateway. The constructor opens one
 * RepeaterProxySocket per data channel and slot, ten in all, then one CalviriaVoiceProxySocket for
 * voice. It keeps every one of them in proxySockets so that Dispose can close them together. Each
 * data channel pairs a repeater port 3000x with loopback port 4000x, which is the same number plus
 * 10000.
 */
using System;
using System.Collections.Generic;
using AsyncSocket;
using WCF_IPProxyService;
using System.Net;
namespace TurboProxyService
{
	public class CalviriaRepeaterUdpProxyManager : IDisposable
	{

		// repeater "local" ports
		const int RRSPortSlot1 = 30001;
		const int GPSPortSlot1 = 30003;
		const int TelemetryPortSlot1 = 30005;
		const int TMSPortSlot1 = 30007;
		const int CallControlPortSlot1 = 30009;
		// gateway "local" ports
		const int GwRRSPortSlot1 = 40001;
		const int GwGPSPortSlot1 = 40003;
		const int GwTelemetryPortSlot1 = 40005;
		const int GwTMSPortSlot1 = 40007;
		const int GwCallControlPortSlot1 = 40009;

		// repeater "local" ports
		const int RRSPortSlot2 = 30002;
		const int GPSPortSlot2 = 30004;
		const int TelemetryPortSlot2 = 30006;
		const int TMSPortSlot2 = 30008;
		const int CallControlPortSlot2 = 30010;
		// gateway "local" ports
		const int GwRRSPortSlot2 = 40002;
		const int GwGPSPortSlot2 = 40004;
		const int GwTelemetryPortSlot2 = 40006;
		const int GwTMSPortSlot2 = 40008;
		const int GwCallControlPortSlot2 = 40010;

		/// <summary>
		/// Holds the ten data sockets and the voice socket in the order they were created; nothing
		/// is ever removed from it, and Dispose walks it in that same order.
		/// </summary>
		readonly List<IDisposable> proxySockets;
		public IPAddress Repeater { get; private set; }
		public IPAddress SecondGW { get; private set; }


		void AddProxySocket(IPEndPoint repeater, IPEndPoint remote, int localRepeatPort)
		{
			Console.WriteLine("Binding on port " + repeater.Port);
			var proxy = new RepeaterProxySocket(repeater, remote, new IPEndPoint(IPAddress.Loopback, localRepeatPort));
			proxySockets.Add(proxy);
		}

		public CalviriaRepeaterUdpProxyManager(CalviriaProxySlot slot, IPAddress repeater, IPAddress secondGateway)
		{
			proxySockets = new List<IDisposable>();

			// 0.0.0.0 means no second gateway, as None does: on Linux a send to it comes back to
			// these sockets and is relayed again without end.
			if (IPAddress.Any.Equals(secondGateway))
				secondGateway = IPAddress.None;

			Repeater = repeater;
			SecondGW = secondGateway;

			// The second gateway is addressed on the same port number as the repeater. When it is
			// None, RepeaterProxySocket skips it when copying repeater traffic, so only the
			// loopback gateway receives that traffic.
			AddProxySocket(new IPEndPoint(repeater, RRSPortSlot1), new IPEndPoint(secondGateway, RRSPortSlot1), GwRRSPortSlot1);
			AddProxySocket(new IPEndPoint(repeater, GPSPortSlot1), new IPEndPoint(secondGateway, GPSPortSlot1), GwGPSPortSlot1);
			AddProxySocket(new IPEndPoint(repeater, TelemetryPortSlot1), new IPEndPoint(secondGateway, TelemetryPortSlot1), GwTelemetryPortSlot1);
			AddProxySocket(new IPEndPoint(repeater, TMSPortSlot1), new IPEndPoint(secondGateway, TMSPortSlot1), GwTMSPortSlot1);
			AddProxySocket(new IPEndPoint(repeater, CallControlPortSlot1), new IPEndPoint(secondGateway, CallControlPortSlot1), GwCallControlPortSlot1);

			// Slot 2 channels use the even ports, mirroring the odd ports of slot 1.
			AddProxySocket(new IPEndPoint(repeater, RRSPortSlot2), new IPEndPoint(secondGateway, RRSPortSlot2), GwRRSPortSlot2);
			AddProxySocket(new IPEndPoint(repeater, GPSPortSlot2), new IPEndPoint(secondGateway, GPSPortSlot2), GwGPSPortSlot2);
			AddProxySocket(new IPEndPoint(repeater, TelemetryPortSlot2), new IPEndPoint(secondGateway, TelemetryPortSlot2), GwTelemetryPortSlot2);
			AddProxySocket(new IPEndPoint(repeater, TMSPortSlot2), new IPEndPoint(secondGateway, TMSPortSlot2), GwTMSPortSlot2);
			AddProxySocket(new IPEndPoint(repeater, CallControlPortSlot2), new IPEndPoint(secondGateway, CallControlPortSlot2), GwCallControlPortSlot2);

			// Voice
			proxySockets.Add(new CalviriaVoiceProxySocket(slot, repeater, secondGateway));
		}

		public void Dispose()
		{
			foreach (IDisposable socket in proxySockets)
			{
				socket.Dispose();
			}
		}
	}
}
