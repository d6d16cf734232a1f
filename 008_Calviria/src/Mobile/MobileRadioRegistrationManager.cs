using System;
using Calviria.Services.RadioRegistration;

namespace Calviria.Mobile
{
    /// <summary>
    /// Radios registering and leaving, as the mobile radio passes them on its registration port:
    /// a registration reports the radio online, an offline request or a status check answer
    /// reports what it says.
    /// </summary>
    public class MobileRadioRegistrationManager : IDisposable
    {
        public event RadioStatusUpdateHandler RadioStatusUpdate;

        private readonly IReceiveOnlyMobileSocket rrsSocket;

        public MobileRadioRegistrationManager(IReceiveOnlyMobileSocket rrsSocket)
        {
            if (rrsSocket == null) throw new ArgumentNullException("rrsSocket");

            this.rrsSocket = rrsSocket;
            rrsSocket.DataReceived += rrsSocket_DataReceived;
        }

        private void rrsSocket_DataReceived(IReceiveOnlyMobileSocket socket, object data)
        {
            var handler = RadioStatusUpdate;
            if (handler == null)
                return;
            if (data is RadioOnlineRegistrationRequest)
                handler(((RadioOnlineRegistrationRequest)data).RadioIp, true);
            else if (data is RadioOfflineRequest)
                handler(((RadioOfflineRequest)data).RadioIp, false);
            else if (data is RadioOnlineStatusCheckAnswer)
                handler(((RadioOnlineStatusCheckAnswer)data).RadioIp, ((RadioOnlineStatusCheckAnswer)data).IsOnline);
        }

        public void Dispose()
        {
            rrsSocket.DataReceived -= rrsSocket_DataReceived;
        }
    }
}
