/*
 * Wraps another IRadioFunctions so it can be exposed under a ProxyRadio. Every inner event is
 * re-raised from this object with the proxy radio as sender, replacing whichever radio the inner
 * object passed. Every query or command is forwarded to the inner object inside a try/catch that
 * writes any exception to FileLog. On failure, queries return a fixed fallback value instead of
 * throwing, so exceptions from the wrapped functions do not reach callers, but callers also cannot
 * tell a fallback from a real answer.
 */
using System;
using System.Drawing;
using FileLogLib;
using TurboVUi.Radio_Adapters.MotoTrbo;

namespace TurboVUi.Radio_Adapters.ProxyAdapter
{
    public class ProxyFunctions : IRadioFunctions
    {
        /// <summary>
        /// The sender substituted into every re-raised event.
        /// </summary>
        private ProxyRadio proxyRadio;
        /// <summary>
        /// The wrapped implementation that does the real work; the constructor subscribes to all
        /// eight of its events.
        /// </summary>
        private IRadioFunctions functions;

        public ProxyFunctions(ProxyRadio radio, IRadioFunctions functions)
        {
            this.proxyRadio = radio;

            this.functions = functions;
            // Subscribing here means a null functions argument fails with NullReferenceException
            // during construction rather than on first use.
            functions.OnIndicatorGaugeUpdate += functions_OnIndicatorGaugeUpdate;
            functions.OnDisplayChange += functions_OnDisplayChange;
            functions.OnEmergencyChange += functions_OnEmergencyChange;
            functions.OnMonitorChange += functions_OnMonitorChange;
            functions.OnPowerLevelChange += functions_OnPowerLevelChange;
            functions.OnScanChange += functions_OnScanChange;
            functions.OnZoneChannelChange += functions_OnZoneChannelChange;
            functions.OnIndicatorUpdate += functions_OnIndicatorUpdate;
        }

        /// <summary>
        /// The incoming radio argument is ignored, and subscribers get proxyRadio instead.
        /// Indicator ids and states are passed on as the same arrays, paired by index. If a
        /// subscriber throws, the exception is logged and any subscribers later in the invocation
        /// list are skipped for that update.
        /// </summary>
        void functions_OnIndicatorUpdate(IRadio radio, IndicatorIdType[] indicatorIds, bool[] indicatorStates)
        {
            try
            {
                if (OnIndicatorUpdate != null) OnIndicatorUpdate.Invoke(this.proxyRadio, indicatorIds, indicatorStates);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        /// <summary>
        /// Forwards the same way as the bool indicator handler, with short gauge values paired by
        /// index with the ids.
        /// </summary>
        void functions_OnIndicatorGaugeUpdate(IRadio radio, IndicatorIdType[] indicatorIds, short[] indicatorValues)
        {
            try
            {
                if (OnIndicatorGaugeUpdate != null) OnIndicatorGaugeUpdate.Invoke(this.proxyRadio, indicatorIds, indicatorValues);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        /// <summary>
        /// This event carries nothing beyond the sender, so subscribers that need the new selection
        /// have to query it, for example through GetCurrentZone and GetCurrentChan.
        /// </summary>
        void functions_OnZoneChannelChange(IRadio radio)
        {
            try
            {
                if (OnZoneChannelChange != null) OnZoneChannelChange.Invoke(this.proxyRadio);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        /// <summary>
        /// This and the following change handlers differ only in which event they re-raise; each
        /// logs and drops subscriber exceptions.
        /// </summary>
        void functions_OnScanChange(IRadio radio)
        {
            try
            {
                if (OnScanChange != null) OnScanChange.Invoke(this.proxyRadio);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        void functions_OnPowerLevelChange(IRadio radio)
        {
            try
            {
                if (OnPowerLevelChange != null) OnPowerLevelChange.Invoke(this.proxyRadio);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        void functions_OnMonitorChange(IRadio radio)
        {
            try
            {
                if (OnMonitorChange != null) OnMonitorChange.Invoke(this.proxyRadio);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        void functions_OnEmergencyChange(IRadio radio)
        {
            try
            {
                if (OnEmergencyChange != null) OnEmergencyChange.Invoke(this.proxyRadio);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        void functions_OnDisplayChange(IRadio radio)
        {
            try
            {
                if (OnDisplayChange != null) OnDisplayChange.Invoke(this.proxyRadio);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        /// <summary>
        /// An empty array on failure lets callers loop over the result without a null check.
        /// </summary>
        public RadioZone[] GetAllZonesChans()
        {
            try
            {
                return functions.GetAllZonesChans();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return new RadioZone[0];
        }

        /// <summary>
        /// The fallback is a channel with id 0 named No Channel, returned as a normal value.
        /// </summary>
        public RadioChannel GetCurrentChan()
        {
            try
            {
                return functions.GetCurrentChan();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return new RadioChannel(0, "No Channel");
        }

        /// <summary>
        /// The fallback zone has id 0 and no channels, matching the empty-list style of
        /// GetAllZonesChans.
        /// </summary>
        public RadioZone GetCurrentZone()
        {
            try
            {
                return functions.GetCurrentZone();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return new RadioZone(0, "No Zone", new RadioChannel[0]);
        }

        /// <summary>
        /// Step commands return nothing, so a failure shows only in the log.
        /// </summary>
        public void ChannelUp()
        {
            try
            {
                functions.ChannelUp();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        public void ChannelDown()
        {
            try
            {
                functions.ChannelDown();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        public void ZoneUp()
        {
            try
            {
                functions.ZoneUp();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        public void ZoneDown()
        {
            try
            {
                functions.ZoneDown();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        /// <summary>
        /// False covers both a refusal from the wrapped functions and a caught exception.
        /// </summary>
        public bool SetZoneChan(uint zoneId, uint chanId)
        {
            try
            {
                return functions.SetZoneChan(zoneId, chanId);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        public bool SetMonitorMode(bool enabled)
        {
            try
            {
                return functions.SetMonitorMode(enabled);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        /// <summary>
        /// Status queries report false on failure, so a logged error reads as the mode being off.
        /// </summary>
        public bool IsMonitorEnabled()
        {
            try
            {
                return functions.IsMonitorEnabled();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        public bool SetScanMode(bool enabled)
        {
            try
            {
                return functions.SetScanMode(enabled);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        public bool IsScanEnabled()
        {
            try
            {
                return functions.IsScanEnabled();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        public bool SetEmergencyMode(bool enabled)
        {
            try
            {
                return functions.SetEmergencyMode(enabled);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        public bool IsEmergencyEnabled()
        {
            try
            {
                return functions.IsEmergencyEnabled();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        public bool SetPowerlevel(RadioPowerLevel power)
        {
            try
            {
                return functions.SetPowerlevel(power);
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        /// <summary>
        /// Failure reports High power, which callers cannot tell apart from a real High reading.
        /// </summary>
        public RadioPowerLevel GetPowerLevel()
        {
            try
            {
                return functions.GetPowerLevel();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return RadioPowerLevel.High;
        }

        /// <summary>
        /// The fallback display is white with no lines.
        /// </summary>
        public RadioLCDDisplay GetRadioDisplay()
        {
            try
            {
                return functions.GetRadioDisplay();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return new RadioLCDDisplay(Color.White, new RadioDisplayLine[0]);
        }

        /// <summary>
        /// Returns false when the restart call throws as well as when it reports failure.
        /// </summary>
        public bool RestartRadio()
        {
            try
            {
                return functions.RestartRadio();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }

            return false;
        }

        /// <summary>
        /// Menu button presses are fire-and-forget, like the channel and zone steps.
        /// </summary>
        public void PreviousMenuButton()
        {
            try
            {
                functions.PreviousMenuButton();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        public void NextMenuButton()
        {
            try
            {
                functions.NextMenuButton();
            }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        /// <summary>
        /// Raised only from the handlers above, always with proxyRadio as sender; nothing fires
        /// unless the wrapped functions raise the matching event.
        /// </summary>
        public event IRadioDel OnZoneChannelChange;
        public event IRadioDel OnMonitorChange;
        public event IRadioDel OnScanChange;
        public event IRadioDel OnEmergencyChange;
        public event IRadioDel OnPowerLevelChange;
        public event IRadioDel OnDisplayChange;
        public event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        public event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;
    }
}
