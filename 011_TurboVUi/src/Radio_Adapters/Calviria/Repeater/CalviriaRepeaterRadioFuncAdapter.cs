/*
 * Adapts a repeater's channel manager and call control to the IRadioFunctions interface, exposing
 * only the current zone, the current channel and a two-line display. The constructor subscribes to
 * the channel manager's ChannelUpdate and the call control's RepeaterCallStatus. A channel update
 * raises OnDisplayChange and then OnZoneChannelChange, while a call status change raises only
 * OnDisplayChange, and each passes the injected radio as the argument. The getters build new zone,
 * channel and display objects from the managers' current info on every call. Navigation, zone or
 * channel selection, power and restart do nothing or return false, the monitor, scan and emergency
 * setters throw, and Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Calviria;
using Calviria.Repeater;
using TurboVUi_Client;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    class CalviriaRepeaterRadioFuncAdapter : IRadioFunctions
    {
        private readonly CalviriaRepeaerChannelManager channelManager;
        private readonly CalviriaRepeaterCallControl callControl;
        private readonly IRadio radio;
        public event IRadioDel OnZoneChannelChange;
        public event IRadioDel OnMonitorChange;
        public event IRadioDel OnScanChange;
        public event IRadioDel OnEmergencyChange;
        public event IRadioDel OnPowerLevelChange;
        public event IRadioDel OnDisplayChange;
        public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;

        /// <summary>
        /// All three dependencies are required, and the handlers are attached here, so Dispose must
        /// run before discarding the adapter or the managers keep calling it.
        /// </summary>
        public CalviriaRepeaterRadioFuncAdapter(IRadio radio, CalviriaRepeaerChannelManager channelManager, CalviriaRepeaterCallControl callControl)
        {
            if(channelManager == null)throw new ArgumentNullException("channelManager");
            if(radio == null)throw new ArgumentNullException("radio");
            if(callControl == null)throw new ArgumentNullException("callControl");

            this.callControl = callControl;
            this.channelManager = channelManager;
            this.radio = radio;
            this.channelManager.ChannelUpdate += channelManager_ChannelUpdate;
            this.callControl.RepeaterCallStatus += callControl_RepeaterCallStatus;
        }

        /// <summary>
        /// None of the call arguments are used; listeners are expected to call GetRadioDisplay,
        /// which reads the current call info itself.
        /// </summary>
        void callControl_RepeaterCallStatus(uint srcId, uint dstId, CalviriaRepeaterCallControl.RadioStatus status, global::Calviria.Services.RadioControl.CallType callType)
        {
            OnDisplayUpdate();
        }

        /// <summary>
        /// The display event is raised before the zone/channel event, so display listeners run
        /// first on a channel switch.
        /// </summary>
        void channelManager_ChannelUpdate(CalviriaRepeaerChannelManager manager)
        {
            OnDisplayUpdate();
            OnChannelChange();
        }

        /// <summary>
        /// Raises the event only when there are subscribers; the argument is the wrapped radio, not
        /// this adapter.
        /// </summary>
        protected void OnChannelChange()
        {
            if (OnZoneChannelChange != null)
            {
                OnZoneChannelChange(radio);
            }
        }

        /// <summary>
        /// The repeater is reported as one zone holding one channel with an empty zone name, e.g.
        /// zone 2, channel 5 aliased "Ch5" gives [zone 2 "" [channel 5 "Ch5"]].
        /// </summary>
        public RadioZone[] GetAllZonesChans()
        {
            var info = channelManager.CurrentChannelInfo;
            var channel = new RadioChannel(info.ChannelNum, info.ChannelAlias);
            var zone = new RadioZone(info.ZoneNum, "", new[] {channel});

            return new[] { zone };
        }

        public RadioChannel GetCurrentChan()
        {
            var info = channelManager.CurrentChannelInfo;

            var channel = new RadioChannel(info.ChannelNum, info.ChannelAlias);

            return channel;
        }

        /// <summary>
        /// The returned zone has an empty channel array; only GetAllZonesChans lists the channel
        /// inside its zone.
        /// </summary>
        public RadioZone GetCurrentZone()
        {
            var info = channelManager.CurrentChannelInfo;
            return new RadioZone(info.ZoneNum, "", new RadioChannel[0]);
        }

        /// <summary>
        /// Navigation buttons have no effect on this radio type.
        /// </summary>
        public void ChannelUp() { }
        public void ChannelDown() { }
        public void PreviousMenuButton() { }
        public void NextMenuButton() { }
        public void ZoneUp() { }
        public void ZoneDown() { }

        /// <summary>
        /// Always reports failure and leaves the channel unchanged.
        /// </summary>
        public bool SetZoneChan(uint zoneId, uint chanId) { return false; }
        
        /// <summary>
        /// Callers must catch NotImplementedException here, unlike the power and zone setters,
        /// which just return false.
        /// </summary>
        public bool SetMonitorMode(bool enabled)
        {
            throw new NotImplementedException("Calviria Repeater did not implement setting monitor mode");
        }

        public bool IsMonitorEnabled() { return false; }

        public bool SetScanMode(bool enabled)
        {
            throw new NotImplementedException("Calviria Repeater did not implement scan mode");
        }

        public bool IsScanEnabled() { return false; }

        public bool SetEmergencyMode(bool enabled)
        {
            throw new NotImplementedException("Calviria Repeater did not implement setting emergency mode.");
        }

        public bool IsEmergencyEnabled() { return false; }
        /// <summary>
        /// Always returns false and leaves the power level unchanged.
        /// </summary>
        public bool SetPowerlevel(RadioPowerLevel power) { return false; }

        public RadioPowerLevel GetPowerLevel()
        {
            return RadioPowerLevel.High;//HYT Repeater has no adjustable power
        }

        protected void OnDisplayUpdate()
        {
            if (OnDisplayChange != null)
            {
                OnDisplayChange(radio);
            }
        }

        /// <summary>
        /// Builds a light green display: a large centred top line with the channel alias and a
        /// small centred bottom line that shows the call status.
        /// </summary>
        public RadioLCDDisplay GetRadioDisplay()
        {
            var chanInfo = channelManager.CurrentChannelInfo;
            var callInfo = callControl.CurrentCallInfo;

            var top = new RadioDisplayLine(chanInfo.ChannelAlias, new RadioDisplayStyle(Color.Black, TextSize.Large, TextAlign.Center, RadioDisplayStyleFlags.None));

            RadioDisplayLine bottom = null;
            var style = new RadioDisplayStyle(Color.Black, TextSize.Small, TextAlign.Center, RadioDisplayStyleFlags.None);

            // An idle repeater shows an empty bottom line, so the display carries only the channel
            // alias between calls.
            if (callControl.CurrentCallInfo.RadioStatus == CalviriaRepeaterCallControl.RadioStatus.Idle)
            {
                bottom = new RadioDisplayLine("", style);
            }
            else
            { 
                // Concatenating with an empty string turns the RadioStatus enum into its member
                // name for display.
                bottom = new RadioDisplayLine(""+callControl.CurrentCallInfo.RadioStatus, style);
            }

            var lines = new List<RadioDisplayLine>();
            lines.Add(top);
            lines.Add(bottom);

            RadioLCDDisplay display = new RadioLCDDisplay(Color.LightGreen, lines.ToArray());
            return display;
        }

        /// <summary>
        /// Restart is not supported and always reports failure.
        /// </summary>
        public bool RestartRadio() { return false; }

        /// <summary>
        /// Removing both handlers stops the managers from calling back into this adapter and
        /// raising its events after disposal.
        /// </summary>
        public void Dispose()
        {
            channelManager.ChannelUpdate -= channelManager_ChannelUpdate;
            callControl.RepeaterCallStatus -= callControl_RepeaterCallStatus;
        }
    }
}
