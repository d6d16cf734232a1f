/*
 * Turns each UDP datagram into one service-layer message and raises it to listeners. A datagram
 * the serializer cannot parse is logged and dropped, and the connection state stays as it was. The
 * first parsed datagram sets IsConnected and raises ConnectionChange once; nothing here sets it
 * back to false.
 */
using System;
using System.Net;
using Calviria.Mobile;
using Calviria.Services;

namespace Calviria.Protocol.ServiceLayer
{
    /// <summary>
    /// A port on which the radio only sends plain service frames (registration, texts): each
    /// datagram is one frame. It counts as connected from the first frame on.
    /// </summary>
    public class RxOnlyCalviriaMobileServiceLayerSocket : IReceiveOnlyMobileSocket
    {
        public event RxOnlyMobileConnectChangedHandler ConnectionChange;
        public event RxOnlyMobileDataReceived DataReceived;

        private readonly IUDPSocket socket;
        private readonly CalviriaServiceLayerSerializer serializer = new CalviriaServiceLayerSerializer();

        public RxOnlyCalviriaMobileServiceLayerSocket(IUDPSocket socket)
        {
            if (socket == null) throw new ArgumentNullException("socket");

            this.socket = socket;
            socket.DataReceived += socket_DataReceived;
        }

        public bool IsConnected { get; private set; }

        private void socket_DataReceived(byte[] data, IPEndPoint from)
        {
            object payload;
            try
            {
                // Each datagram is a whole frame, so parsing starts at offset 0 and covers the
                // full length.
                payload = serializer.Unserialize(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                CalviriaLogger.Debug("RxOnlyCalviriaMobileServiceLayerSocket: dropped a frame from " + from + ", " + ex.Message);
                return;
            }
            // This is reached only after a successful parse, so an unreadable datagram never marks
            // the port connected.
            if (!IsConnected)
            {
                IsConnected = true;
                if (ConnectionChange != null)
                    ConnectionChange(this);
            }
            // A null payload still counts towards connecting, but it is not raised.
            if (payload != null && DataReceived != null)
                DataReceived(this, payload);
        }

        public void Dispose()
        {
            socket.DataReceived -= socket_DataReceived;
            // Closing the UDP socket here means this object owns it.
            socket.Close();
        }
    }
}
