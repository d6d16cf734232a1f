/*
 * Adapts one generic transceiver to the gateway's radio functions by casting it to several feature
 * interfaces and routing each call or event to the feature it needs. The channel feature is
 * required. Display, buttons and state may be absent: reads then fall back to fixed defaults
 * (power High, modes off, an empty black display), and button presses return false. The
 * constructor subscribes to the feature events and Dispose removes them, and each is re-raised
 * with the parent radio as sender. Power level has no event of its own, so each display update
 * compares it with the last value seen.
 */
using System;
using System.Linq;
using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.RadioFeatures;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
    /// <summary>
    /// IRadioFunctions over a generic transceiver: zones and channels from its channel feature,
    /// buttons through the radio's own button names, the display and indicators through the
    /// display converter, and scan, monitor, emergency and power from its state feature. A mode is
    /// set by pressing its button only when the radio is not already in it.
    /// </summary>
    public class GenericRadioFunctions : IRadioFunctions, IDisposable
    {
        public event IRadioDel OnZoneChannelChange;
        public event IRadioDel OnMonitorChange;
        public event IRadioDel OnScanChange;
        public event IRadioDel OnEmergencyChange;
        public event IRadioDel OnPowerLevelChange;
        public event IRadioDel OnDisplayChange;
        public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;

        /// <summary>
        /// The outer radio is passed as sender on every raised event, so subscribers see that radio
        /// rather than this functions part.
        /// </summary>
        readonly IRadio parent;
        readonly IGenericTransceiver transceiver;
        readonly IChannelEnabledRadio channels;
        readonly IDisplayEnabledRadio display;
        readonly IButtonEnabledRadio buttons;
        readonly IStateEnabledRadio state;
        readonly IGenericRadioDisplayConverter displayConverter;
        readonly IGenericRadioButtonConverter buttonConverter;
        RadioPowerLevel lastPowerLevel;

        public GenericRadioFunctions(IRadio parent, IGenericTransceiver transceiver, IGenericRadioDisplayConverter displayConverter, IGenericRadioButtonConverter buttonConverter)
        {
            this.parent = parent;
            this.transceiver = transceiver;
            // A hard cast: a transceiver without the channel feature makes the constructor throw
            // InvalidCastException.
            this.channels = (IChannelEnabledRadio)transceiver;
            // The other features use 'as', so each may be null, and each use below checks for that
            // first.
            this.display = transceiver as IDisplayEnabledRadio;
            this.buttons = transceiver as IButtonEnabledRadio;
            this.state = transceiver as IStateEnabledRadio;
            this.displayConverter = displayConverter;
            this.buttonConverter = buttonConverter;

            channels.ChannelChanged += channels_ChannelChanged;
            if (display != null)
                display.DisplayUpdated += display_DisplayUpdated;
            if (state != null)
            {
                // Seeded before the state events are hooked, so a display update raises a power
                // change only if the level moved since construction.
                lastPowerLevel = GetPowerLevel();
                state.ScanStatusChange += state_ScanStatusChange;
                state.MonitorStatusChange += state_MonitorStatusChange;
                state.EmergencyStatusChange += state_EmergencyStatusChange;
            }
        }

        public void Dispose()
        {
            // Removes exactly the handlers the constructor added, with the same null checks; the
            // features themselves are not disposed here.
            channels.ChannelChanged -= channels_ChannelChanged;
            if (display != null)
                display.DisplayUpdated -= display_DisplayUpdated;
            if (state != null)
            {
                state.ScanStatusChange -= state_ScanStatusChange;
                state.MonitorStatusChange -= state_MonitorStatusChange;
                state.EmergencyStatusChange -= state_EmergencyStatusChange;
            }
        }

        /// <summary>
        /// These handlers drop the sender and the new on/off value; subscribers read the current
        /// state back through the Is*Enabled methods.
        /// </summary>
        void channels_ChannelChanged(object sender) { Raise(OnZoneChannelChange); }
        void state_ScanStatusChange(object sender, bool on) { Raise(OnScanChange); }
        void state_MonitorStatusChange(object sender, bool on) { Raise(OnMonitorChange); }
        void state_EmergencyStatusChange(object sender, bool on) { Raise(OnEmergencyChange); }

        /// <summary>
        /// A display report carries the indicators, and the power level, which has no event of its
        /// own.
        /// </summary>
        void display_DisplayUpdated(object sender)
        {
            Raise(OnDisplayChange);
            var indicators = displayConverter.ConvertToIndicatorList(display);
            // Indicator ids and states go out as two arrays built from the converter's Keys and
            // Values, read as pairs by index.
            if (OnIndicatorUpdate != null)
                OnIndicatorUpdate(parent, indicators.Keys.ToArray(), indicators.Values.ToArray());
            // Example: last seen High, and this update reports Low. The level is stored as Low and
            // OnPowerLevelChange fires once; later updates that are still Low raise nothing.
            if (state != null && GetPowerLevel() != lastPowerLevel)
            {
                lastPowerLevel = GetPowerLevel();
                Raise(OnPowerLevelChange);
            }
        }

        /// <summary>
        /// The event's current delegate is passed in by value, so the null check and the call use
        /// the same invocation list.
        /// </summary>
        void Raise(IRadioDel handler)
        {
            if (handler != null)
                handler(parent);
        }

        /// <summary>
        /// Returns false when there is no button feature or the converter gives no name (null) for
        /// the id; otherwise it returns the radio's own PressButton result.
        /// </summary>
        bool Press(GenericButtonId button)
        {
            string name = buttonConverter.ConvertRadioButtonId(button);
            return buttons != null && name != null && buttons.PressButton(name);
        }

        /// <summary>
        /// Presses the button that turns a mode on or off when the radio is not in that mode yet.
        /// </summary>
        bool SetMode(bool isOn, bool on, GenericButtonId onButton, GenericButtonId offButton)
        {
            // Example: scan is on and SetScanMode(true) returns true with no press;
            // SetScanMode(false) presses ScanOff and returns that press's result.
            return isOn == on || Press(on ? onButton : offButton);
        }

        public RadioZone[] GetAllZonesChans()
        {
            return channels.Zones.Select(ZoneChannelConverter.ConvertFromGenericZone).ToArray();
        }

        public RadioChannel GetCurrentChan()
        {
            var channel = channels.CurrentChannel;
            // A missing channel gives a placeholder with id 0 instead of null, so callers can
            // always read Id and Name.
            return channel == null ? new RadioChannel(0, "No Chan") : ZoneChannelConverter.ConvertFromGenericChannel(channel);
        }

        public RadioZone GetCurrentZone()
        {
            var zone = channels.CurrentZone;
            // A missing zone likewise gives id 0 with an empty channel array, not null.
            return zone == null ? new RadioZone(0, "No Zone", new RadioChannel[0]) : ZoneChannelConverter.ConvertFromGenericZone(zone);
        }

        /// <summary>
        /// Navigation is done by button presses, and whether the press succeeded is discarded.
        /// </summary>
        public void ChannelUp() { Press(GenericButtonId.ChannelUp); }
        public void ChannelDown() { Press(GenericButtonId.ChannelDown); }
        public void ZoneUp() { Press(GenericButtonId.ZoneUp); }
        public void ZoneDown() { Press(GenericButtonId.ZoneDown); }
        public void PreviousMenuButton() { Press(GenericButtonId.Previous); }
        public void NextMenuButton() { Press(GenericButtonId.Next); }

        public bool SetZoneChan(uint zoneId, uint chanId)
        {
            // In the default unchecked context, ids above int.MaxValue wrap to negative values
            // before they reach the transceiver.
            return channels.GoToZoneAndChannel((int)zoneId, (int)chanId);
        }

        public bool SetMonitorMode(bool enabled)
        {
            return SetMode(IsMonitorEnabled(), enabled, GenericButtonId.MonitorOn, GenericButtonId.MonitorOff);
        }

        /// <summary>
        /// Without a state feature every mode reads as off, so SetMonitorMode(false) returns true
        /// with no press and SetMonitorMode(true) tries the MonitorOn button.
        /// </summary>
        public bool IsMonitorEnabled() { return state != null && state.IsMonitoring; }

        public bool SetScanMode(bool enabled)
        {
            return SetMode(IsScanEnabled(), enabled, GenericButtonId.ScanOn, GenericButtonId.ScanOff);
        }

        public bool IsScanEnabled() { return state != null && state.IsScanning; }

        public bool SetEmergencyMode(bool enabled)
        {
            return SetMode(IsEmergencyEnabled(), enabled, GenericButtonId.EmergencyOn, GenericButtonId.EmergencyOff);
        }

        public bool IsEmergencyEnabled() { return state != null && state.IsEmergency; }

        public bool SetPowerlevel(RadioPowerLevel power)
        {
            // Power is handled as a two-state mode, with on meaning High: asking for the level
            // already reported returns true, otherwise the High or Low button is pressed.
            return SetMode(GetPowerLevel() == RadioPowerLevel.High, power == RadioPowerLevel.High, GenericButtonId.PowerLevelHigh, GenericButtonId.PowerLevelLow);
        }

        public RadioPowerLevel GetPowerLevel()
        {
            // Only an explicit Low from the state feature maps to Low; a missing state feature or
            // any other level reports High.
            return state != null && state.PowerLevel == DrabeLio.Radios.Common.DataTypes.RadioPowerLevel.Low ? RadioPowerLevel.Low : RadioPowerLevel.High;
        }

        public RadioLCDDisplay GetRadioDisplay()
        {
            // Without a display feature this returns a black display with no lines rather than
            // null.
            return display == null ? new RadioLCDDisplay(System.Drawing.Color.Black, new RadioDisplayLine[0]) : displayConverter.ConvertDisplay(display.GetDisplay());
        }

        public bool RestartRadio()
        {
            // Goes to the transceiver itself rather than to a feature, so no null check is needed.
            return transceiver.RebootRadio();
        }
    }
}
