/*
 * UDP socket abstraction that sends byte ranges to an endpoint, raises DataReceived with the
 * sender's address, and closes.
 */
using System.Net;

namespace Calviria
{
	public interface IUDPSocket
	{
		event ReceivedUdpData DataReceived;

		void SendTo(byte[] data, int offset, int length, IPEndPoint endpoint);
		void Close();
	}

	public delegate void ReceivedUdpData(byte[] data, IPEndPoint sendersIP);
}
