/*
 * Wraps a DemoDataGpsAdapter behind the IRadioGPS events, passing its events outward with this
 * wrapper as sender and passing requests inward. Each inbound adapter event is re-raised inside a
 * try block, so an exception from a subscriber is logged rather than thrown back into the adapter.
 * Each outbound request goes to the adapter first, and the matching OnPositionRequest,
 * OnTriggeredPositionRequest or OnTriggeredPositionStopRequest event fires only if that call did
 * not throw. Listeners therefore see only requests that were actually handed on.
 */
using System;
using FileLogLib;

namespace TurboVUi.Radio_Adapters.ProxyAdapter
{
    public class ProxyGps : IRadioGPS
    {
        /// <summary>
        /// Raised after a request was passed to the adapter without an exception; the uint is the
        /// radio id.
        /// </summary>
        public event Action<ProxyGps, uint> OnPositionRequest;
        public event Action<ProxyGps, uint> OnTriggeredPositionRequest;
        public event Action<ProxyGps, uint> OnTriggeredPositionStopRequest;

        public event OnReceiveGPSDel OnReceiveGPS;
        public event OnRequestPositionReply OnRequestPositionReply;
        public event OnTriggeredPositionReply OnTriggeredPositionReply;
        public event OnTriggeredPositionStopReply OnTriggeredPositionStopReply;
        public event OnTriggeredPositionUpdate OnTriggeredPositionUpdate;
        
        /// <summary>
        /// Its five events are subscribed in the constructor; every handler replaces the adapter's
        /// sender with this wrapper.
        /// </summary>
        private readonly DemoDataGpsAdapter gps;

        public ProxyGps(DemoDataGpsAdapter gps)
        {
            // Checked before any subscription, so a null adapter leaves no half-wired object.
            if(gps == null)
                throw new ArgumentNullException("gps");
            this.gps = gps;
            this.gps.OnReceiveGPS += this.ProxyGps_OnReceiveGPS;
            this.gps.OnRequestPositionReply += gps_OnRequestPositionReply;
            this.gps.OnTriggeredPositionReply += gps_OnTriggeredPositionReply;
            this.gps.OnTriggeredPositionStopReply += gps_OnTriggeredPositionStopReply;
            this.gps.OnTriggeredPositionUpdate += gps_OnTriggeredPositionUpdate;
        }

        /// <summary>
        /// The adapter's own sender argument is dropped; subscribers receive this wrapper instead.
        /// </summary>
        private void gps_OnTriggeredPositionUpdate(IRadioGPS gps, uint radioId)
        {
            try
            {
                if(OnTriggeredPositionUpdate!=null)
                    OnTriggeredPositionUpdate(this,radioId);
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
        }

        private void gps_OnTriggeredPositionStopReply(IRadioGPS gps, uint radioId, bool wasCanceled)
        {
            try
            {
                if(OnTriggeredPositionStopReply!=null)
                    OnTriggeredPositionStopReply(this,radioId,wasCanceled);
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
        }

        private void gps_OnTriggeredPositionReply(IRadioGPS gps, uint radioId, bool wasConfigured)
        {
            try
            {
                if(OnTriggeredPositionReply!=null)
                    OnTriggeredPositionReply(this,radioId,wasConfigured);
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
        }

        private void gps_OnRequestPositionReply(IRadioGPS gps, uint radioId)
        {
            try
            {
                if(OnRequestPositionReply!=null)
                    OnRequestPositionReply(this,radioId);
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Passes straight through with no try block, so adapter exceptions reach the caller here,
        /// unlike in the request methods.
        /// </summary>
        public void EnableTest(bool enabled, uint startId, uint totalRadios, TimeSpan updatePeriod)
        {
            gps.EnableTest(enabled, startId, totalRadios, updatePeriod);
        }

        void ProxyGps_OnReceiveGPS(IRadioGPS gps, uint radioId, GPSLocation location)
        {
            try
            {
                if(OnReceiveGPS!=null)
                    OnReceiveGPS(this,radioId,location);
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
        }
        
        public void RequestPositionAsync(uint radioId)
        {
            // Stays false if the adapter throws; that exception is logged and swallowed, so the
            // caller gets no error and OnPositionRequest is not raised.
            bool raiseEvent = false;
            try
            {
                gps.RequestPositionAsync(radioId);
                raiseEvent = true;
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
            // Raised outside the try block, so an exception from this event's subscriber does
            // reach the caller, unlike the re-raised adapter events.
            if(raiseEvent && OnPositionRequest != null)
                OnPositionRequest(this, radioId);
        }

        public void RequestTriggeredPositionUpdates(uint radioId, TimeSpan pushFrequency)
        {
            // Same pattern as RequestPositionAsync: pushFrequency goes to the adapter unchanged,
            // and OnTriggeredPositionRequest fires only after the adapter returns.
            bool raiseEvent = false;
            try
            {
                gps.RequestTriggeredPositionUpdates(radioId, pushFrequency);
                raiseEvent = true;
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
            if(raiseEvent && OnTriggeredPositionRequest != null)
                OnTriggeredPositionRequest(this, radioId);
        }

        public void StopTriggeredPositionUpdates(uint radioId)
        {
            // Same pattern again: the stop is forwarded first, and the stop-request event fires
            // only if the adapter returned normally.
            bool raiseEvent = false;
            try
            {
                gps.StopTriggeredPositionUpdates(radioId);
                raiseEvent = true;
            }
            catch(Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
            if(raiseEvent && OnTriggeredPositionStopRequest != null)
                OnTriggeredPositionStopRequest(this, radioId);
        }
    }
}
