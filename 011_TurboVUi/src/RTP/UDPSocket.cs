/*
 * Two ISocket senders for outgoing datagrams: UDPSocket sends through its own UdpClient to the one
 * endpoint fixed at construction, while MulticastSocket hands each payload to an
 * AsyncMulticastSocket opened on the given endpoint when the object is built.
 */
using System;
using System.Net;
using System.Net.Sockets;
using AsyncSocket;

namespace TurboVUi.RTP
{
    public class UDPSocket : ISocket
    {
        private readonly IPEndPoint endpoint;
        public UdpClient client = new UdpClient();

        public UDPSocket(IPEndPoint endpoint)
        {
            if (endpoint == null) throw new ArgumentNullException("endpoint");
            this.endpoint = endpoint;
        }

        public void Send(byte[] bytes, int offset, int length)
        {
            client.Send(bytes, length, endpoint);
        }

        public void Dispose()
        {
            // Any exception from Close is swallowed, so Dispose does not throw.
            try
            {
                client.Close();
            }
            catch { }
        }
    }

    public class MulticastSocket : ISocket
    {
        private readonly AsyncMulticastSocket socket;

        public MulticastSocket(IPEndPoint endpoint)
        {
            socket = new AsyncMulticastSocket(endpoint, 255, 10000, true);
        }

        public void Dispose()
        {
            socket.Dispose();
        }

        public void Send(byte[] bytes, int offset, int length)
        {
            // Copies just the requested slice into a fresh zero-based array; with offset 4 and
            // length 10, bytes 4 through 13 are sent.
            byte[] send = new byte[length];
            Array.Copy(bytes, offset, send, 0, length);
            socket.Send(send, length);
        }
    }
}
