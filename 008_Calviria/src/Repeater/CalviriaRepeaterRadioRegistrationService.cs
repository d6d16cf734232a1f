/*
 * Keeps the set of online radios and raises RadioStatusUpdate only when a radio enters or leaves
 * it. Registrations and status answers that say online add a radio, and offline requests and
 * offline answers remove it. A timer drives the status checks. On each tick, radios whose check is
 * still unanswered are dropped, and the rest are marked pending and sent a new check. A status
 * answer clears the pending mark, so a radio has one full period to answer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Calviria.Services.RadioRegistration;

namespace Calviria.Repeater
{
    /// <summary>
    /// Radio registration (RRS): a radio's registration is answered and reported online, its
    /// offline request is echoed back and reported offline. Every registration period each
    /// online radio is asked whether it is still online; one that answers offline, or has not
    /// answered the previous check, is reported offline.
    /// </summary>
    public class CalviriaRepeaterRadioRegistrationService : IDisposable
    {
        public event RadioOnlineUpdateHandler RadioStatusUpdate;

        private readonly ICalviriaRepeaterServiceConnection connection;
        /// <summary>
        /// This is null when polling is off.
        /// </summary>
        private readonly Timer pollTimer;
        /// <summary>
        /// Online radios, each with whether its last status check is still unanswered.
        /// </summary>
        private readonly Dictionary<IPAddress, bool> online = new Dictionary<IPAddress, bool>();

        public CalviriaRepeaterRadioRegistrationService(ICalviriaRepeaterServiceConnection connection, TimeSpan frequency, byte caiNetworkId)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            this.connection = connection;
            connection.PacketReceived += connection_PacketReceived;
            // A zero or negative frequency makes no timer, so radios stay online until they report
            // otherwise. Otherwise the first tick comes one period after construction.
            if (frequency > TimeSpan.Zero)
                pollTimer = new Timer(poll, null, frequency, frequency);
        }

        private void connection_PacketReceived(ICalviriaRepeaterServiceConnection sender, HSTRPPacket packet)
        {
            var registration = packet.Payload as RadioOnlineRegistrationRequest;
            var offline = packet.Payload as RadioOfflineRequest;
            var check = packet.Payload as RadioOnlineStatusCheckAnswer;
            if (registration != null)
            {
                // Every registration is answered, even one from a radio already online; SetOnline
                // then raises nothing because its state does not change.
                connection.SendLogged(new RadioOnlineRegistrationAnswer(registration.RadioIp, true), this);
                SetOnline(registration.RadioIp, true);
            }
            else if (offline != null)
            {
                // An offline request from a radio not in the set is still echoed, but it raises no
                // update.
                connection.SendLogged(new RadioOfflineRequest(offline.RadioIp), this);
                SetOnline(offline.RadioIp, false);
            }
            else if (check != null)
            {
                // An online answer from an unknown radio adds it and raises online; for a known
                // radio it clears the pending mark.
                SetOnline(check.RadioIp, check.IsOnline);
            }
        }

        private void poll(object state)
        {
            var stale = new List<IPAddress>();
            var check = new List<IPAddress>();
            // Stale radios are chosen and pending marks set under the lock, while the events and
            // sends happen after it is released. Handlers and the connection are therefore never
            // called while the dictionary is locked.
            lock (online)
            {
                // True means the previous check is still unanswered. Take radio A pending and
                // radio B answered: A goes to stale and is reported offline, while B goes to
                // check, is marked pending and gets a new request.
                foreach (var radio in online)
                    (radio.Value ? stale : check).Add(radio.Key);
                foreach (var ip in check)
                    online[ip] = true;
            }
            foreach (var ip in stale)
                SetOnline(ip, false);
            foreach (var ip in check)
                connection.SendLogged(new RadioOnlineStatusCheckRequest(ip), this);
        }

        private void SetOnline(IPAddress radioIp, bool isOnline)
        {
            bool changed;
            lock (online)
            {
                // Changed is true when the radio's presence in the set differs from the new state.
                // That happens for online when the radio is absent, and for offline when it is
                // present.
                changed = online.ContainsKey(radioIp) != isOnline;
                if (isOnline)
                    online[radioIp] = false;
                else
                    online.Remove(radioIp);
            }
            if (changed && RadioStatusUpdate != null)
                RadioStatusUpdate(this, radioIp, isOnline);
        }


        public void Dispose()
        {
            if (pollTimer != null)
                pollTimer.Dispose();
            // The timer is stopped before the handler is removed from the connection, which is not
            // disposed here.
            connection.PacketReceived -= connection_PacketReceived;
        }
    }
}
