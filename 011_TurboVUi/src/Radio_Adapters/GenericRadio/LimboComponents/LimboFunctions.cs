/*
 * Sits in front of a radio's function set so callers can hold one IRadioFunctions that is either
 * in limbo or live. In limbo, every call and event goes to an EmptyFunctions placeholder; when
 * live, it goes to the real component. It starts in limbo and leaves it through SetComponent or by
 * setting IsInLimbo to false. Method calls pick their target through the IsInLimbo property, which
 * also treats a missing component as limbo, while event wiring picks through the raw isInLimbo
 * field. On each switch, handlers are removed from the old source and attached to the new one, so
 * subscribers of this object keep their subscriptions across swaps.
 */
using System;
using TurboVUi;
using TurboVUi.Radio_Adapters.EmptyAdapter;

namespace TurboVUi.Radio_Adapters.GenericRadio.LimboComponents
{
    public class LimboFunctions : IRadioFunctions, ILimboComponent, IDisposable
    {
        #region IRadioFunctions Events

        public event IRadioDel OnZoneChannelChange;
        public event IRadioDel OnMonitorChange;
        public event IRadioDel OnScanChange;
        public event IRadioDel OnEmergencyChange;
        public event IRadioDel OnPowerLevelChange;
        public event IRadioDel OnDisplayChange;
        public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;

        #endregion IRadioFunctions Events

        #region Variables

        /// <summary>
        /// The real component. It may be null, in which case every method call goes to the
        /// placeholder.
        /// </summary>
        private IRadioFunctions functions;
        /// <summary>
        /// Placeholder used while in limbo; created once in the constructor and kept for the
        /// object's lifetime.
        /// </summary>
        private EmptyFunctions empty;
        /// <summary>
        /// Raw limbo flag used by event wiring; callers see it through IsInLimbo, which also
        /// reports true when functions is null.
        /// </summary>
        private bool isInLimbo;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LimboFunctions() : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="functions"></param>
        public LimboFunctions(IRadioFunctions functions)
        {
            isInLimbo = true; //Always default to limbo; a new radio outcome must be specified to 
                              //bring this object out of limbo
            this.functions = functions;
            empty = new EmptyFunctions();

            // Hooks the placeholder's events, since the object is in limbo at this point; a
            // component passed in here has its events hooked only after the object leaves limbo.
            RegisterEvents();
        }

        #endregion Constructors

        #region Handle Inner Radio's Events
        
        /// <summary>
        /// Must run before the source changes. It picks the source from the current isInLimbo field
        /// and functions reference, so after either one changes it would detach from the wrong
        /// object. Removing a handler that is not attached does nothing.
        /// </summary>
        private void UnregisterEvents()
        {
            IRadioFunctions functions = (isInLimbo) ? ((IRadioFunctions)empty) : ((IRadioFunctions)this.functions);

            functions.OnDisplayChange -= new IRadioDel(component_OnDisplayChange);
            functions.OnEmergencyChange -= new IRadioDel(component_OnEmergencyChange);
            functions.OnIndicatorGaugeUpdate -= new OnIndicatorGaugeUpdateDel(component_OnIndicatorGaugeUpdate);
            functions.OnIndicatorUpdate -= new OnBoolIndicatorUpdateDel(component_OnIndicatorUpdate);
            functions.OnMonitorChange -= new IRadioDel(component_OnMonitorChange);
            functions.OnPowerLevelChange -= new IRadioDel(component_OnPowerLevelChange);
            functions.OnScanChange -= new IRadioDel(component_OnScanChange);
            functions.OnZoneChannelChange -= new IRadioDel(component_OnZoneChannelChange);
        }
        /// <summary>
        /// Attaches this object's forwarding handlers to whichever source is current, so after a
        /// switch, events from the other source no longer reach subscribers.
        /// </summary>
        private void RegisterEvents()
        {
            IRadioFunctions functions = (isInLimbo) ? ((IRadioFunctions)empty) : ((IRadioFunctions)this.functions);

            functions.OnDisplayChange += new IRadioDel(component_OnDisplayChange);
            functions.OnEmergencyChange += new IRadioDel(component_OnEmergencyChange);
            functions.OnIndicatorGaugeUpdate += new OnIndicatorGaugeUpdateDel(component_OnIndicatorGaugeUpdate);
            functions.OnIndicatorUpdate += new OnBoolIndicatorUpdateDel(component_OnIndicatorUpdate);
            functions.OnMonitorChange += new IRadioDel(component_OnMonitorChange);
            functions.OnPowerLevelChange += new IRadioDel(component_OnPowerLevelChange);
            functions.OnScanChange += new IRadioDel(component_OnScanChange);
            functions.OnZoneChannelChange += new IRadioDel(component_OnZoneChannelChange);
        }

        /// <summary>
        /// Each forwarding handler raises the event again with the arguments unchanged, including
        /// the radio reference supplied by the inner source, and does nothing when this object has
        /// no subscribers.
        /// </summary>
        private void component_OnDisplayChange(IRadio radio)
        {
            if (OnDisplayChange != null) OnDisplayChange(radio);
        }
        private void component_OnEmergencyChange(IRadio radio)
        {
            if (OnEmergencyChange != null) OnEmergencyChange(radio);
        }
        private void component_OnIndicatorGaugeUpdate(IRadio radio, IndicatorIdType[] indicatorIds, short[] indicatorValues)
        {
            if (OnIndicatorGaugeUpdate != null) OnIndicatorGaugeUpdate(radio, indicatorIds, indicatorValues);
        }
        private void component_OnIndicatorUpdate(IRadio radio, IndicatorIdType[] indicatorIds, bool[] indicatorStates)
        {
            if (OnIndicatorUpdate != null) OnIndicatorUpdate(radio, indicatorIds, indicatorStates);
        }
        private void component_OnMonitorChange(IRadio radio)
        {
            if (OnMonitorChange != null) OnMonitorChange(radio);
        }

        private void component_OnPowerLevelChange(IRadio radio)
        {
            if (OnPowerLevelChange != null) OnPowerLevelChange(radio);
        }

        private void component_OnScanChange(IRadio radio)
        {
            if (OnScanChange != null) OnScanChange(radio);
        }

        private void component_OnZoneChannelChange(IRadio radio)
        {
            if (OnZoneChannelChange != null) OnZoneChannelChange(radio);
        }

        #endregion Handle Inner Radio's Events

        #region IRadioFunctions

        /// <summary>
        /// Every IRadioFunctions member below sends the call to the placeholder while IsInLimbo is
        /// true and to the component otherwise, passing its result back unchanged; a null component
        /// counts as limbo, so these calls never reach a null reference.
        /// </summary>
        public RadioZone[] GetAllZonesChans()
        {
            return (IsInLimbo) ? (empty.GetAllZonesChans()) : (functions.GetAllZonesChans());
        }
        public RadioChannel GetCurrentChan()
        {
            return (IsInLimbo) ? (empty.GetCurrentChan()) : (functions.GetCurrentChan());
        }
        public RadioZone GetCurrentZone()
        {
            return (IsInLimbo) ? (empty.GetCurrentZone()) : (functions.GetCurrentZone());
        }
        public void ChannelUp()
        {
            if (IsInLimbo)
                empty.ChannelUp();
            else
                functions.ChannelUp();
        }
        public void ChannelDown()
        {
            if (IsInLimbo)
                empty.ChannelDown();
            else
                functions.ChannelDown();
        }
        public void PreviousMenuButton()
        {
            if (IsInLimbo)
                empty.PreviousMenuButton();
            else
                functions.PreviousMenuButton();
        }
        public void NextMenuButton()
        {
            if (IsInLimbo)
                empty.NextMenuButton();
            else
                functions.NextMenuButton();
        }
        public void ZoneUp()
        {
            if (IsInLimbo)
                empty.ZoneUp();
            else
                functions.ZoneUp();
        }
        public void ZoneDown()
        {
            if (IsInLimbo)
                empty.ZoneDown();
            else
                functions.ZoneDown();
        }
        /// <summary>
        /// Example: with no component set, SetZoneChan(2, 5) returns whatever
        /// EmptyFunctions.SetZoneChan(2, 5) returns; after SetComponent(real), the same call
        /// returns real.SetZoneChan(2, 5).
        /// </summary>
        public bool SetZoneChan(uint zoneId, uint chanId)
        {
            return (IsInLimbo) ? (empty.SetZoneChan(zoneId, chanId)) : (functions.SetZoneChan(zoneId, chanId));
        }
        public bool SetMonitorMode(bool enabled)
        {
            return (IsInLimbo) ? (empty.SetMonitorMode(enabled)) : (functions.SetMonitorMode(enabled));
        }
        public bool IsMonitorEnabled()
        {
            return (IsInLimbo) ? (empty.IsMonitorEnabled()) : (functions.IsMonitorEnabled());
        }
        public bool SetScanMode(bool enabled)
        {
            return (IsInLimbo) ? (empty.SetScanMode(enabled)) : (functions.SetScanMode(enabled));
        }
        public bool IsScanEnabled()
        {
            return (IsInLimbo) ? (empty.IsScanEnabled()) : (functions.IsScanEnabled());
        }
        public bool SetEmergencyMode(bool enabled)
        {
            return (IsInLimbo) ? (empty.SetEmergencyMode(enabled)) : (functions.SetEmergencyMode(enabled));
        }
        public bool IsEmergencyEnabled()
        {
            return (IsInLimbo) ? (empty.IsEmergencyEnabled()) : (functions.IsEmergencyEnabled());
        }
        public bool SetPowerlevel(RadioPowerLevel power)
        {
            return (IsInLimbo) ? (empty.SetPowerlevel(power)) : (functions.SetPowerlevel(power));
        }
        public RadioPowerLevel GetPowerLevel()
        {
            return (IsInLimbo) ? (empty.GetPowerLevel()) : (functions.GetPowerLevel());
        }
        public RadioLCDDisplay GetRadioDisplay()
        {
            return (IsInLimbo) ? (empty.GetRadioDisplay()) : (functions.GetRadioDisplay());
        }
        public bool RestartRadio()
        {
            return (IsInLimbo) ? (empty.RestartRadio()) : (functions.RestartRadio());
        }

        #endregion IRadioFunctions

        #region IDisposable

        /// <summary>
        /// Disposes both the placeholder and the current component when they implement IDisposable,
        /// so this object owns the component it was given.
        /// </summary>
        public void Dispose()
        {
            if (empty is IDisposable) ((IDisposable)empty).Dispose();
            if (functions is IDisposable) ((IDisposable)functions).Dispose();
        }

        #endregion IDisposable

        #region ILimboComponent

        /// <summary>
        /// Reads true while the flag is set or no component is present. Setting it, even to its
        /// current value, detaches from the current source, stores the flag and then attaches to
        /// the source the new flag selects.
        /// </summary>
        public bool IsInLimbo
        {
            get { return isInLimbo || functions == null; }
            set
            {
                UnregisterEvents(); //Unregister the events of the previous component
                isInLimbo = value;
                RegisterEvents(); //Register current component's events
            }
        }
        /// <summary>
        /// Suppose the object is out of limbo with component A and SetComponent(B) runs. The first
        /// unregister detaches from A. Once functions becomes B, the setter's own unregister
        /// targets B, which has nothing attached, so without the first call A would keep forwarding
        /// into this object. In limbo, the first call detaches from the placeholder instead.
        /// </summary>
        public void SetComponent(IRadioFunctions component)
        {
            UnregisterEvents(); //Unhook the previous source before it is replaced
            this.functions = component;
            // Goes through the setter so that the new component's events are attached.
            IsInLimbo = false;
        }

        #endregion ILimboComponent
    }
}
