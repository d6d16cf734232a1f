/*
 * Wraps an asynchronous UDP socket bound to a port behind IUDPSocket. Each received datagram is
 * forwarded with its sender endpoint, and the receiving interface address is dropped.
 */
using AsyncSocket;
using Calviria;
using System;
using System.Net;

namespace TurboVUi.Radio_Adapters.Calviria
{
  public class UdpAsycSocketImpl : IUDPSocket
  {
    public event ReceivedUdpData DataReceived;

    private readonly UDPAsyncSocket socket;

    public UdpAsycSocketImpl(int port)
    {
      socket = new UDPAsyncSocket(port);
      socket.OnReceiveData += socket_OnReceiveData;
    }

    private void socket_OnReceiveData(UDPAsyncSocket asyncSocket, byte[] data, IPEndPoint remoteEndPoint, IPAddress interfaceIP)
    {
      if (DataReceived != null)
      {
        DataReceived(data, remoteEndPoint);
      }
    }

    public void SendTo(byte[] data, int offset, int length, IPEndPoint endpoint)
    {
      byte[] sendClone = new byte[length];
      // The slice is copied into its own array, e.g. offset 4 and length 10 copies data[4] to
      // data[13], so the bytes sent no longer depend on the caller's buffer once this returns.
      Array.Copy(data, offset, sendClone, 0, length);
      socket.SendAsync(sendClone, endpoint);
    }

    public void Close()
    {
      socket.Close();
    }
  }
}
