/*
 * Implements the radio function set for an analog four-wire radio, where only the display reflects
 * live state. The display text comes from the call object's current call direction. Each change
 * the call object reports is passed on as OnDisplayChange, so the UI can re-read GetRadioDisplay.
 * Zone, channel, scan, monitor, emergency, power and restart requests are accepted without effect:
 * setters return false and getters return fixed values.
 */
using System.Drawing;
using TurboVUi;

namespace TurboVUi.Radio_Adapters.Analog4Wire
{
    public class Analog4WireFunctions : IRadioFunctions
    {
        public event IRadioDel OnZoneChannelChange;
        public event IRadioDel OnMonitorChange;
        public event IRadioDel OnScanChange;
        public event IRadioDel OnEmergencyChange;
        public event IRadioDel OnPowerLevelChange;
        public event IRadioDel OnDisplayChange;
        public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;

        private Analog4WireRadio radio;
        private Analog4WireCall call;

        public Analog4WireFunctions(Analog4WireRadio radio, Analog4WireCall call)
        {
            this.radio = radio;
            this.call = call;
            // Display updates depend on this subscription. The radio passed on to OnDisplayChange
            // is the one the call event supplies, not the radio field.
            call.OnCurrentCallInfoChange += call_OnCurrentCallInfoChange;
        }

        private void call_OnCurrentCallInfoChange(IRadio radio)
        {
            if (OnDisplayChange != null)
                OnDisplayChange(radio);
        }

    
        /// <summary>
        /// Returns an empty array, so callers that list zones get nothing to show.
        /// </summary>
        public RadioZone[] GetAllZonesChans()
        {
            return new RadioZone[0];
        }

        public RadioChannel GetCurrentChan()
        {
            return new RadioChannel(0, "No Chan");
        }

        public RadioZone GetCurrentZone()
        {
            return new RadioZone(0, "No Zone", new RadioChannel[0]);
        }

        /// <summary>
        /// Channel, zone and menu button presses do nothing.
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
        /// Each setter here returns false to report that the request was not carried out, and each
        /// matching getter reports the feature as off.
        /// </summary>
        public bool SetZoneChan(uint zoneId, uint chanId)
        {
            return false;
        }

        public bool SetMonitorMode(bool enabled)
        {
            return false;
        }

        public bool IsMonitorEnabled()
        {
            return false;
        }

        public bool SetScanMode(bool enabled)
        {
            return false;
        }

        public bool IsScanEnabled()
        {
            return false;
        }

        public bool SetEmergencyMode(bool enabled)
        {
            return false;
        }

        public bool IsEmergencyEnabled()
        {
            return false;
        }

        public bool SetPowerlevel(RadioPowerLevel power)
        {
            return false;
        }

        public RadioPowerLevel GetPowerLevel()
        {
            return RadioPowerLevel.Low;
        }

        public RadioLCDDisplay GetRadioDisplay()
        {
            // Idle, Rx and Tx map to "Idle", "Receiving" and "Transmitting". Any other direction
            // value gives a display with one empty line.
            RadioCallInfo callInfo = call.GetCurrentCallInfo();
            if (callInfo.CallDirection == RadioCallDirection.None)
            {
                return GetDisplay("Idle");
            }
            else if (callInfo.CallDirection == RadioCallDirection.Rx)
            {
                return GetDisplay("Receiving");
            }
            else if (callInfo.CallDirection == RadioCallDirection.Tx)
            {
                return GetDisplay("Transmitting");
            }
            return GetDisplay("");

        }

        private RadioLCDDisplay GetDisplay(string line)
        {
            // Every display has exactly one line of normal-size, left-aligned black text with no
            // style flags.
            RadioDisplayStyle lineStyle = new RadioDisplayStyle(Color.Black, TextSize.Normal, TextAlign.Left, RadioDisplayStyleFlags.None);
            RadioDisplayLine l = new RadioDisplayLine(line, lineStyle);
            return new RadioLCDDisplay(Color.Black, new RadioDisplayLine[] { l });
        }

        /// <summary>
        /// Restart is not supported and always reports false.
        /// </summary>
        public bool RestartRadio()
        {
            return false;
        }
    }
}
