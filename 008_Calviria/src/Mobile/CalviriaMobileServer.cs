/*
 * Builds every manager for one mobile radio on the shared HRNP socket. It also opens two
 * receive-only sockets on the configured RRS and TMS ports, which only the registration and text
 * managers read. Dispose tears everything down, managers first, then the receive-only sockets.
 */
using System;

namespace Calviria.Mobile
{
    /// <summary>
    /// Everything a mobile radio offers, over its HRNP session and the receive-only registration
    /// and text ports. (GPS and telemetry have no user here.)
    /// </summary>
    public class CalviriaMobileServer : IDisposable
    {
        private readonly IReceiveOnlyMobileSocket rrsSocket;
        private readonly IReceiveOnlyMobileSocket tmsSocket;

        public RadioInformationManager RadioInfoManager { get; private set; }
        public CalviriaMobileChannelManager ChannelManager { get; private set; }
        public CalviriaMobileRadioControl RadioControl { get; private set; }
        public CalviriaMobileTextManager TextManager { get; private set; }
        public MobileRadioRegistrationManager RegistrationManager { get; private set; }
        public CalviriaMobileCallManager CallManager { get; private set; }

        public CalviriaMobileServer(ICalviriaMobileSocket socket, ICalviriaMobileRxOnlySocketFactory rxOnlySocketFactory, MobileServerConfig config)
        {
            if (socket == null) throw new ArgumentNullException("socket");
            if (rxOnlySocketFactory == null) throw new ArgumentNullException("rxOnlySocketFactory");
            if (config == null) throw new ArgumentNullException("config");

            // Both receive-only sockets are created and owned here, unlike the HRNP socket.
            rrsSocket = rxOnlySocketFactory.CreateSocket(config.RRSPort);
            tmsSocket = rxOnlySocketFactory.CreateSocket(config.TMSPort);
            RadioInfoManager = new RadioInformationManager(socket);
            ChannelManager = new CalviriaMobileChannelManager(socket);
            // RadioControl takes ChannelManager, so ChannelManager must be built first.
            RadioControl = new CalviriaMobileRadioControl(socket, ChannelManager);
            TextManager = new CalviriaMobileTextManager(socket, tmsSocket, config);
            RegistrationManager = new MobileRadioRegistrationManager(rrsSocket);
            CallManager = new CalviriaMobileCallManager(socket);
        }

        public void Dispose()
        {
            // Managers unsubscribe before their receive-only sockets close; the HRNP socket passed
            // in is not disposed here.
            CallManager.Dispose();
            RegistrationManager.Dispose();
            TextManager.Dispose();
            RadioControl.Dispose();
            ChannelManager.Dispose();
            RadioInfoManager.Dispose();
            rrsSocket.Dispose();
            tmsSocket.Dispose();
        }
    }
}
