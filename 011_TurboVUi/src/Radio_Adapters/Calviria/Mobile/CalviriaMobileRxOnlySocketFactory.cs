/*
 * Builds a receive-only Calviria mobile socket by wrapping a new UDP socket on the given port in
 * the service-layer receive-only socket.
 */
using Calviria;
using Calviria.Protocol.ServiceLayer;
using Calviria.Mobile;

namespace TurboVUi.Radio_Adapters.Calviria.Mobile
{
  public class CalviriaMobileRxOnlySocketFactory : ICalviriaMobileRxOnlySocketFactory
  {
    public IReceiveOnlyMobileSocket CreateSocket(int port)
    {
      var socket = new UdpAsycSocketImpl(port);
      return new RxOnlyCalviriaMobileServiceLayerSocket(socket);
    }
  }
}
