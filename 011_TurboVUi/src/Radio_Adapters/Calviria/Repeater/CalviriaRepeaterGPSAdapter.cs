/*
 * Adapts the Calviria repeater GPS service to IRadioGPS by translating between radio ids and IP
 * addresses. Outgoing requests turn a radio id into an IP using the CAI network id fixed at
 * construction. Incoming service events turn the sender IP back into a radio id before raising the
 * matching IRadioGPS event. The constructor attaches three service handlers and Dispose detaches
 * the same three, leaving the service itself undisposed.
 */
using System;
using System.Net;
using Calviria.Repeater;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    public class CalviriaRepeaterGPSAdapter : IRadioGPS, IDisposable
    {
        private readonly CalviriaRepeaterGPSService service;
        /// <summary>
        /// Network part used for every id-to-IP conversion; incoming IPs are mapped back to ids
        /// without it.
        /// </summary>
        private readonly byte caiNetworkId;
        /// <summary>
        /// Travel distance sent with every periodic reporting request; only the push frequency
        /// varies per call.
        /// </summary>
        private readonly uint pushLocationTravelDist;

        public event OnReceiveGPSDel OnReceiveGPS;
        public event OnRequestPositionReply OnRequestPositionReply;
        public event OnTriggeredPositionReply OnTriggeredPositionReply;
        public event OnTriggeredPositionStopReply OnTriggeredPositionStopReply;
        public event OnTriggeredPositionUpdate OnTriggeredPositionUpdate;

        public CalviriaRepeaterGPSAdapter(byte caiNetworkId, uint pushLocationTravelDist, CalviriaRepeaterGPSService service)
        {
            if (service == null)
                throw new ArgumentNullException("serivce");

            this.pushLocationTravelDist = pushLocationTravelDist;
            this.caiNetworkId = caiNetworkId;
            this.service = service;

            this.service.LocationUpdate += service_LocationUpdate;
            this.service.PushLocationConfigureUpdate += service_PushLocationConfigureUpdate;
            this.service.ImmediateLocationReply += service_ImmediateLocationReply;
        }
        
        /// <summary>
        /// Subscribers receive only the sender's radio id from an immediate reply.
        /// </summary>
        private void service_ImmediateLocationReply(uint requestId, IPAddress radioIp, CalviriaRepeaterGPSService.GPSInfo info, bool success)
        {
            uint realId = global::Calviria.CalviriaUtil.RadioIdFromIp(radioIp);

            if (OnRequestPositionReply != null)
            {
                OnRequestPositionReply(this, realId);
            }
        }

        private void service_PushLocationConfigureUpdate(uint requestId, IPAddress radioIp, bool success)
        {
            uint realId = global::Calviria.CalviriaUtil.RadioIdFromIp(radioIp);

            if (OnTriggeredPositionReply != null)
            {
                OnTriggeredPositionReply(this, realId, success);
            }
        }

        private void service_LocationUpdate(IPAddress radioIp, CalviriaRepeaterGPSService.GPSInfo info)
        {
            if (OnReceiveGPS != null)
            {
                // The fix is stamped with the local UTC time of receipt, not a time from the
                // radio, and its altitude is always 0.
                GPSLocation loc = new GPSLocation(DateTime.UtcNow, info.Lat, info.Lon, info.SpeedMph, 0); //no altitude
                uint realId = global::Calviria.CalviriaUtil.RadioIdFromIp(radioIp);

                OnReceiveGPS(this, realId, loc);
            }

        }

        public void RequestPositionAsync(uint radioId)
        {
            IPAddress radioIp = global::Calviria.CalviriaUtil.RadioIdToIp(radioId, caiNetworkId);
            this.service.SendImmediateLocationRequest(radioIp);
        }

        public void RequestTriggeredPositionUpdates(uint radioId, TimeSpan pushFrequency)
        {
            IPAddress radioIp = global::Calviria.CalviriaUtil.RadioIdToIp(radioId, caiNetworkId);            
            this.service.RequestPeriodicReporting(radioIp, this.pushLocationTravelDist, pushFrequency);
        }

        public void StopTriggeredPositionUpdates(uint radioId)
        {            
            IPAddress radioIp = global::Calviria.CalviriaUtil.RadioIdToIp(radioId, caiNetworkId);
            this.service.CancelPeriodicReporting(radioIp);
        }

        public void Dispose()
        {
            this.service.LocationUpdate -= service_LocationUpdate;
            this.service.PushLocationConfigureUpdate -= service_PushLocationConfigureUpdate;
            this.service.ImmediateLocationReply -= service_ImmediateLocationReply;
        }
    }
}
