/*
 * Exposes the mobile radio's zone and channel, scan, emergency, power and display functions
 * through IRadioFunctions by delegating to a channel manager and a radio control object. The
 * constructor subscribes to their change events, and each handler re-raises the matching
 * IRadioFunctions event with the owning radio as its argument. A channel change raises both the
 * zone/channel event and the display event, because the display text is built from the current
 * zone and channel. Query methods copy manager data into RadioZone, RadioChannel and
 * RadioLCDDisplay values and substitute placeholders while no zone and channel are known. Dispose
 * only removes the subscriptions; the manager and control are left to their owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TurboVUi.Radio_Adapters;
using System.Drawing;
using Calviria.Mobile;

namespace TurboVUi.Radio_Adapters.Calviria.Mobile
{
    public class CalviriaMobileRadioFuncAdapter
        : IRadioFunctions, IDisposable
    {
        #region Constructor & Destructors

        /// <summary>
        /// All three arguments are required. The null checks run before any field is set or any
        /// event is subscribed, so a failed construction leaves no handler attached.
        /// </summary>
        public CalviriaMobileRadioFuncAdapter(IRadio radio, CalviriaMobileChannelManager channelManager, CalviriaMobileRadioControl radioControl)
        {
            if (channelManager == null) throw new ArgumentNullException("channelManager");
            if (radioControl == null) throw new ArgumentNullException("radioControl");
            if (radio == null) throw new ArgumentNullException("radio");

            this.radio = radio;
            this.radioControl = radioControl;
            this.channelManager = channelManager;

            this.channelManager.ChannelChanged += new ChannelChangedHandler(channelManager_ChannelChanged);

            this.radioControl.ScanModeChanged += new Action<CalviriaMobileRadioControl>(radioControl_ScanModeChanged);
            this.radioControl.PowerLevelChanged += new Action<CalviriaMobileRadioControl>(radioControl_PowerLevelChanged);
            this.radioControl.EmergencyChanged += new Action<CalviriaMobileRadioControl>(radioControl_EmergencyChanged);
        }

        /// <summary>
        /// Each control handler ignores its sender and passes the stored radio instead, so
        /// listeners receive the IRadio rather than the internal control object.
        /// </summary>
        private void radioControl_EmergencyChanged(CalviriaMobileRadioControl obj)
        {
            if (OnEmergencyChange != null)
            {
                OnEmergencyChange(radio);
            }
        }

        private void radioControl_PowerLevelChanged(CalviriaMobileRadioControl obj)
        {
            if (OnPowerLevelChange != null)
            {
                OnPowerLevelChange(radio);
            }
        }

        private void radioControl_ScanModeChanged(CalviriaMobileRadioControl obj)
        {
            if (OnScanChange != null)
            {
                OnScanChange(radio);
            }
        }

        void channelManager_ChannelChanged(CalviriaMobileChannelManager manager)
        {
            FireChannelChanged();
            FireDisplayChanged();
        }
        #endregion

        #region Field Members
        private readonly CalviriaMobileChannelManager channelManager;
        private readonly CalviriaMobileRadioControl radioControl;
        private readonly IRadio radio;

        #endregion Field Members

        #region Events

        #region IRadioFunctions Members

        public event IRadioDel OnZoneChannelChange;

        public event IRadioDel OnMonitorChange;

        public event IRadioDel OnScanChange;

        public event IRadioDel OnEmergencyChange;

        public event IRadioDel OnPowerLevelChange;

        public event IRadioDel OnDisplayChange;

        public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;

        #endregion IRadioFunctions Members

        #endregion Events

        #region Event Hooks
        /// <summary>
        /// Both Fire methods check for subscribers first, because invoking an event with no
        /// handlers would throw a NullReferenceException.
        /// </summary>
        private void FireChannelChanged()
        {
            if (this.OnZoneChannelChange != null)
            {
                this.OnZoneChannelChange(radio);
            }
        }

        private void FireDisplayChanged()
        {
            if (this.OnDisplayChange != null)
            {
                this.OnDisplayChange(radio);
            }
        }
        #endregion

        /// <summary>
        /// Gets all zones installed in the radio.
        /// </summary>
        public RadioZone[] GetAllZonesChans()
        {
            // Every zone and its channel list are copied into new RadioZone and RadioChannel
            // objects that keep only the number and alias. If the manager reports no zones, the
            // result is an empty array.
            var zones = new List<RadioZone>();

            foreach (var zone in channelManager.GetAllZones())
            {
                var channels = zone.Channels.Select(channel => 
                    new RadioChannel(channel.Number, channel.Alias))
                    .ToArray();

                var newZone = new RadioZone(zone.Number, zone.Alias, channels);

                zones.Add(newZone);
            }

            return zones.ToArray();
        }

        public RadioChannel GetCurrentChan()
        {
            // When ZoneAndChannel is null, the fallback is channel number 0 with a descriptive
            // alias, so callers never receive null.
            var zoneAndChannel = channelManager.ZoneAndChannel;

            if (zoneAndChannel != null)
            {
                return new RadioChannel(
                    zoneAndChannel.Channel.Number,
                    zoneAndChannel.Channel.Alias);
            }

            return new RadioChannel(0, "undefined channel");
        }

        public RadioZone GetCurrentZone()
        {
            var zoneAndChannel = channelManager.ZoneAndChannel;

            if (zoneAndChannel != null)
            {
                // The current zone is returned with its full channel list. With no current zone,
                // the fallback is zone 0 with an empty channel array.
                var channels = zoneAndChannel.Zone.Channels.Select(channel =>
                    new RadioChannel(channel.Number, channel.Alias))
                    .ToArray();

                var zone = new RadioZone(zoneAndChannel.Zone.Number, zoneAndChannel.Zone.Alias, channels);

                return zone;
            }
            else
            {
                return new RadioZone(0, "undefined zone", new RadioChannel[0]);
            }
        }

        public void ChannelUp()
        {
            channelManager.ChannelUp();
        }

        public void ChannelDown()
        {
            channelManager.ChannelDown();
        }

        public void PreviousMenuButton()
        {

        }

        public void NextMenuButton()
        {

        }

        public void ZoneUp()
        {
            channelManager.ZoneUp();
        }

        public void ZoneDown()
        {
            channelManager.ZoneDown();
        }

        /// <summary>
        /// Both ids are cast to ushort. In the default unchecked context a value above 65535 wraps,
        /// so a zoneId of 65537 would be sent as zone 1.
        /// </summary>
        public bool SetZoneChan(uint zoneId, uint chanId)
        {
            return channelManager.SetZoneChannel((ushort)zoneId, (ushort)chanId);
        }

        public bool SetMonitorMode(bool enabled)
        {
            //Not supported
            throw new NotImplementedException();
        }

        public bool IsMonitorEnabled()
        {
            //Not supported
            throw new NotImplementedException();
        }

        public bool SetScanMode(bool enabled)
        {
            return radioControl.SetScanEnabled(enabled);
        }

        public bool IsScanEnabled()
        {
            return radioControl.IsScanEnabled();
        }

        public bool SetEmergencyMode(bool enabled)
        {
            return radioControl.SetEmergencyEnabled(enabled);
        }

        public bool IsEmergencyEnabled()
        {
            return radioControl.IsEmergencyEnabled();
        }

        public bool SetPowerlevel(RadioPowerLevel power)
        {
            // Only High and Low map to the control's levels. Any other RadioPowerLevel value
            // throws ArgumentException instead of returning false.
            switch (power)
            {
                case RadioPowerLevel.High:
                    return radioControl.SetRadioPowerLevel(CalviriaMobileRadioControl.CalviriaRadioPowerLevel.High);

                case RadioPowerLevel.Low:
                    return radioControl.SetRadioPowerLevel(CalviriaMobileRadioControl.CalviriaRadioPowerLevel.Low);

                default:
                    throw new ArgumentException("unhandled power level " + power);
            }
        }

        public RadioPowerLevel GetPowerLevel()
        {
            // The reverse mapping likewise throws ArgumentException if the control reports a level
            // other than High or Low.
            var powerLevel = radioControl.GetRadioPowerLevel();
            switch (powerLevel)
            {
                case CalviriaMobileRadioControl.CalviriaRadioPowerLevel.High:
                    return RadioPowerLevel.High;

                case CalviriaMobileRadioControl.CalviriaRadioPowerLevel.Low:
                    return RadioPowerLevel.Low;

                default:
                    throw new ArgumentException("unhandled power level " + powerLevel);
            }
        }

        public RadioLCDDisplay GetRadioDisplay()
        {
            var lines = new List<RadioDisplayLine>();

            // While the control is not connected, the display has no lines, only the light green
            // background.
            if (radioControl.IsConnected)
            {
                var zoneAndChannel = channelManager.ZoneAndChannel;
                // Until a zone and channel are known, placeholder texts fill both lines, so a
                // connected radio always shows exactly two lines.
                var chanName = zoneAndChannel == null ? "Waiting for Channel" : zoneAndChannel.Channel.Alias;
                var zoneName = zoneAndChannel == null ? "Waiting for Zone" : zoneAndChannel.Zone.Alias;

                var style = new RadioDisplayStyle(
                    Color.Black,
                    TextSize.Size2,
                    TextAlign.Center,
                    RadioDisplayStyleFlags.None);

                var line1 = new RadioDisplayLine(chanName, style);
                var line2 = new RadioDisplayLine(zoneName, style);

                lines.Add(line1);
                lines.Add(line2);
            }
            else
            {

            }

            return new RadioLCDDisplay(Color.LightGreen, lines.ToArray());
        }

        /// <returns>
        /// true on success (means reboot procedure started), else false
        /// </returns>
        public bool RestartRadio()
        {
            return radioControl.RebootRadio();
        }

        public void Dispose()
        {
            // Removing a newly created delegate works because delegates compare equal when they
            // wrap the same method on the same instance; the four removals mirror the four
            // subscriptions made in the constructor.
            channelManager.ChannelChanged -= new ChannelChangedHandler(channelManager_ChannelChanged);

            radioControl.ScanModeChanged -= new Action<CalviriaMobileRadioControl>(radioControl_ScanModeChanged);
            radioControl.PowerLevelChanged -= new Action<CalviriaMobileRadioControl>(radioControl_PowerLevelChanged);
            radioControl.EmergencyChanged -= new Action<CalviriaMobileRadioControl>(radioControl_EmergencyChanged);
        }
    }
}
