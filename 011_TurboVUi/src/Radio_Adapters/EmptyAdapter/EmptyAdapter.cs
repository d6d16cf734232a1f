/*
 * Provides do-nothing versions of IRadioRemoteControl and IRadioFunctions for radios that lack
 * these features. Commands return false or do nothing, and queries return fixed placeholder
 * values, so callers can use any radio through the same interfaces without null checks. None of
 * the declared events is raised anywhere in this code, so subscribers never get a notification.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace TurboVUi.Radio_Adapters.EmptyAdapter
{
    #region Empty RemoteControl Class

    /// <summary>
    /// Every remote command returns false to signal that it is unsupported, whatever id is passed.
    /// </summary>
    public class EmptyRemoteControl : IRadioRemoteControl
    {
        #region IRadioRemoteControl Members

        public bool RemoteMonitor(uint id)
        {
            return false;
        }

        public bool RemoteEnable(uint id)
        {
            return false;
        }

        public bool RemoteDisable(uint id)
        {
            return false;
        }

        public bool RemoteRadioCheck(uint id)
        {
            return false;
        }

        /// <summary>
        /// Always reports that no remote monitoring is active.
        /// </summary>
        public bool IsRemoteMontoring()
        {
            return false;
        }
        #endregion

        #region IRadioRemoteControl Members


        /// <summary>
        /// Declared only to satisfy the interface, and never raised here.
        /// </summary>
        public event OnAvailabilityChangeDel OnAvailabilityChange;

        public event OnReceiveEmergencyDel OnReceiveEmergency;

        #endregion
    }
    #endregion

    #region Empty Functions Class

    public class EmptyFunctions : IRadioFunctions
    {
        #region IRadioFunctions Members

        /// <summary>
        /// These events exist for the interface only, and none of them is ever raised.
        /// </summary>
        public event IRadioDel OnZoneChannelChange;
        public event IRadioDel OnMonitorChange;
        public event IRadioDel OnScanChange;
        public event IRadioDel OnEmergencyChange;
        public event IRadioDel OnPowerLevelChange;
        public event IRadioDel OnDisplayChange;
        public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;

        /// <summary>
        /// Returns an empty array, not null, so callers can loop over it without checking.
        /// </summary>
        public RadioZone[] GetAllZonesChans()
        {
            return new RadioZone[]{};
        }

        public RadioChannel GetCurrentChan()
        {
            // A placeholder channel with id 0, so displays have something to show.
            return new RadioChannel(0, "No Chan");
        }

        public RadioZone GetCurrentZone()
        {
            // A placeholder zone with id 0 and a zero-length channel list.
            return new RadioZone(0, "No Zone", new RadioChannel[0]);
        }

        /// <summary>
        /// The channel, zone and menu navigation methods do nothing, so button presses have no
        /// effect.
        /// </summary>
        public void ChannelUp()
        {
            
        }

        public void ChannelDown()
        {
            
        }

        public void ZoneUp()
        {
            
        }

        public void ZoneDown()
        {
            
        }

        public void PreviousMenuButton()
        {
            
        }

        public void NextMenuButton()
        {
            
        }

        /// <summary>
        /// False tells the caller the zone and channel could not be set.
        /// </summary>
        public bool SetZoneChan(uint zoneId, uint chanId)
        {
            return false;
        }

        #region Monitor Functions
        /// <summary>
        /// The monitor, scan and emergency setters all return false, and their getters report the
        /// mode as off.
        /// </summary>
        public bool SetMonitorMode(bool enabled)
        {
            return false;
        }

        public bool IsMonitorEnabled()
        {
            return false;
        }
        #endregion

        #region Scan Functions
        public bool SetScanMode(bool enabled)
        {
            return false;
        }

        public bool IsScanEnabled()
        {
            return false;
        }
        #endregion

        #region Emergency Functions
        public bool SetEmergencyMode(bool enabled)
        {
            return false;
        }

        public bool IsEmergencyEnabled()
        {
            return false;
        }
        #endregion

        #region Powerlevel Functions
        public bool SetPowerlevel(RadioPowerLevel power)
        {
            return false;
        }

        public RadioPowerLevel GetPowerLevel()
        {
            // Reports Low even though SetPowerlevel never changes anything.
            return RadioPowerLevel.Low;
        }
        #endregion

        #region Display Functions
        public RadioLCDDisplay GetRadioDisplay()
        {
            // A red display with no lines of text.
            return new RadioLCDDisplay(System.Drawing.Color.Red, new RadioDisplayLine[]{});
        }
        #endregion

        /// <summary>
        /// Restart is not supported, so this returns false.
        /// </summary>
        public bool RestartRadio()
        {
            return false;
        }
        #endregion
    }
    #endregion
}
