using System;

namespace TurboVUi.RTP
{
    /// <summary>
    /// Where the RTP feed sends its datagrams (UDPSocket, MulticastSocket).
    /// </summary>
    public interface ISocket : IDisposable
    {
        void Send(byte[] bytes, int offset, int length);
    }
}
