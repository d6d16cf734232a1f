/*
 * Stands in for a GPS component that may not exist yet. While in limbo, requests go to an EmptyGps
 * and events are taken from it. Once SetComponent supplies a real IRadioGPS, requests and event
 * subscriptions move to that component. Handlers on the active source re-raise the public events
 * unchanged, so subscribers of this object keep their subscriptions across the switch. The limbo
 * flag and the gps field together decide the active source, and each switch unhooks the old source
 * before hooking the new one.
 */
using System;
using TurboVUi.Radio_Adapters.EmptyAdapter;

namespace TurboVUi.Radio_Adapters.GenericRadio.LimboComponents
{
    public class LimboGps
        : IRadioGPS, ILimboComponent, IDisposable
    {
        #region Event Handling

        #region IGPSComponent Members

        public event OnReceiveGPSDel OnReceiveGPS;

        public event OnRequestPositionReply OnRequestPositionReply;

        public event OnTriggeredPositionReply OnTriggeredPositionReply;

        public event OnTriggeredPositionStopReply OnTriggeredPositionStopReply;

        public event OnTriggeredPositionUpdate OnTriggeredPositionUpdate;

        #endregion IGPSComponent Members

        #endregion Event Handling

        #region Member fields
        private IRadioGPS gps;
        private EmptyGps empty;
        /// <summary>
        /// Starts true. RegisterEvents and UnregisterEvents choose their source from this field
        /// alone, whereas the IsInLimbo getter also treats a null gps as limbo.
        /// </summary>
        private bool isInLimbo;
        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// With no component, all requests go to the EmptyGps until SetComponent is called.
        /// </summary>
        public LimboGps()
            : this(null) { }

        public LimboGps(IRadioGPS gps)
        {
            isInLimbo = true;
            this.gps = gps;
            this.empty = new EmptyGps();
            this.RegisterEvents();
        }

        #endregion

        #region Event Register / Unregister
        private void UnregisterEvents()
        {
            IRadioGPS component = isInLimbo ? (IRadioGPS)empty : (IRadioGPS)gps;
            component.OnReceiveGPS -= new OnReceiveGPSDel(component_OnReceiveGPS);
            component.OnRequestPositionReply -= new OnRequestPositionReply(component_OnRequestPositionReply);
            component.OnTriggeredPositionReply -= new OnTriggeredPositionReply(component_OnTriggeredPositionReply);
            component.OnTriggeredPositionStopReply -= new OnTriggeredPositionStopReply(component_OnTriggeredPositionStopReply);
            component.OnTriggeredPositionUpdate -= new OnTriggeredPositionUpdate(component_OnTriggeredPositionUpdate);
        }

        private void RegisterEvents()
        {
            IRadioGPS component = isInLimbo ? (IRadioGPS)empty : (IRadioGPS)gps;
            component.OnReceiveGPS += new OnReceiveGPSDel(component_OnReceiveGPS);
            component.OnRequestPositionReply += new OnRequestPositionReply(component_OnRequestPositionReply);
            component.OnTriggeredPositionReply += new OnTriggeredPositionReply(component_OnTriggeredPositionReply);
            component.OnTriggeredPositionStopReply += new OnTriggeredPositionStopReply(component_OnTriggeredPositionStopReply);
            component.OnTriggeredPositionUpdate += new OnTriggeredPositionUpdate(component_OnTriggeredPositionUpdate);
        }
        #endregion Event Register / Unregister

        #region Event Handler Translation & Redirection
        /// <summary>
        /// The sender passed on is the inner source, not this LimboGps, so subscribers see the
        /// EmptyGps or the real component as the event's origin.
        /// </summary>
        private void component_OnReceiveGPS(IRadioGPS gps, uint radioId, GPSLocation location)
        {
            if (OnReceiveGPS != null) OnReceiveGPS(gps, radioId, location);
        }

        private void component_OnRequestPositionReply(IRadioGPS gps, uint radioId)
        {
            if (OnRequestPositionReply != null) OnRequestPositionReply(gps, radioId);
        }

        private void component_OnTriggeredPositionReply(IRadioGPS gps, uint radioId, bool wasConfigured)
        {
            if (OnTriggeredPositionReply != null) OnTriggeredPositionReply(gps, radioId, wasConfigured);
        }

        private void component_OnTriggeredPositionStopReply(IRadioGPS gps, uint radioId, bool wasCanceled)
        {
            if (OnTriggeredPositionStopReply != null) OnTriggeredPositionStopReply(gps, radioId, wasCanceled);
        }

        private void component_OnTriggeredPositionUpdate(IRadioGPS gps, uint radioId)
        {
            if (OnTriggeredPositionUpdate != null) OnTriggeredPositionUpdate(gps, radioId);
        }

        #endregion Event Handler Translation & Redirection

        #region IGPSComponent Members

        public void RequestPositionAsync(uint radioId)
        {
            // The property, not the field, is checked here, so a null gps still routes requests to
            // the empty component.
            if (this.IsInLimbo) this.empty.RequestPositionAsync(radioId);
            else this.gps.RequestPositionAsync(radioId);
        }

        public void RequestTriggeredPositionUpdates(uint radioId, TimeSpan pushFrequency)
        {
            if (this.IsInLimbo) this.empty.RequestTriggeredPositionUpdates(radioId, pushFrequency);
            else this.gps.RequestTriggeredPositionUpdates(radioId, pushFrequency);
        }

        public void StopTriggeredPositionUpdates(uint radioId)
        {
            if (this.IsInLimbo) this.empty.StopTriggeredPositionUpdates(radioId);
            else this.gps.StopTriggeredPositionUpdates(radioId);
        }

        #endregion IGPSComponent Members

        #region IDisposable Members

        public void Dispose()
        {
            // Both the placeholder and the real component are disposed when they implement
            // IDisposable; a null gps fails the type test and is skipped.
            if (this.empty is IDisposable)
                ((IDisposable)this.empty).Dispose();

            if (this.gps is IDisposable)
                ((IDisposable)this.gps).Dispose();
        }

        #endregion

        #region ILimboComponent Members

        public bool IsInLimbo
        {
            get
            {
                return isInLimbo || gps == null;
            }
            set
            {
                // Unregistering must run before the flag changes, because the flag decides which
                // source is unhooked. Afterwards, RegisterEvents hooks the source selected by the
                // new value.
                UnregisterEvents();
                isInLimbo = value;
                RegisterEvents();
            }
        }

        public void SetComponent(IRadioGPS component)
        {
            UnregisterEvents(); //Unhook the previous source before it is replaced
            this.gps = component;
            // The setter runs UnregisterEvents again on whichever source the flag still selects.
            // Detaching a handler that is not attached leaves a standard event unchanged, and the
            // new component is then hooked.
            this.IsInLimbo = false;
        }
        #endregion
    }
}
