using System.Net.Sockets;
using UdpSocket = System.Net.Sockets.Socket; 
using Calviria.Repeater;
using Calviria;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
	/// <summary>
	/// Provides HSTRP socket services.
	/// </summary>
	public class HSTRPSocketFactory : IHSTRPSocketFactory
	{
		/// <summary>
		/// Creates a socket for communication on specified port.
		/// </summary>
		/// <param name="port">Port to specify for socket connection.</param>
		/// <returns>UDP socket to be used for HSTRP communication.</returns>
		public ICalviriaRepeaterServiceSocket CreateSocket(int port)
		{
			// Each call creates a new UDP socket bound to the given port. The caller owns the
			// returned wrapper. A port that is already bound will make the socket fail according
			// to the UDP implementation's own rules.
			UdpAsycSocketImpl socketImpl = new UdpAsycSocketImpl(port);
			return new RepeaterServiceSocket(socketImpl);
		}
	}
}
