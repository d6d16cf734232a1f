/*
 * Drives an analog four-wire radio through watchdog I/O lines: it keys the PTT output for calls
 * and reports whether the radio is transmitting, receiving or idle. Receive detection is either
 * VOX on the audio level or a COR input read through the watchdog, chosen by settings. A detector
 * state change, or the start or end of a call, raises OnCurrentCallInfoChange with the owning
 * radio. The COR polarity output is applied again every 30 seconds and after each watchdog
 * initialization, and that initialization also drops PTT. Dispose must be called to unhook the
 * watchdog event and release the timer and the detector.
 */
using System;
using System.Threading;
using System.Timers;
using ValneTia.DSPUtility;
using FileLogLib;
using PriroDex;

namespace TurboVUi.Radio_Adapters.Analog4Wire
{
    public class Analog4WireCall : IRadioCall, IDisposable
    {
        /// <summary>
        /// Raised with the owning radio, not with this call object.
        /// </summary>
        public event IRadioDel OnCurrentCallInfoChange;
        Analog4WireRadio radio;
        Watchdog watchdog;
        System.Timers.Timer checkIOStateTimer;
        Analog4WireSettings settings;

        /// <summary>
        /// Holds only what this class last asked for. IsCalling and GetCurrentCallInfo read it, not
        /// the watchdog.
        /// </summary>
        bool isTransmitting = false;

        IAudioDetection iAudioDetection = null;

        public Analog4WireCall(Analog4WireRadio radio, Watchdog watchdog, Analog4WireSettings settings)
        {
            // Dispose removes this handler, and without that the watchdog keeps a reference to
            // this call.
            watchdog.OnAfterInitialize += new Action(watchdog_OnAfterInitialize);

            if (settings.TxActiveState == IOActiveState.ActiveHigh)
            {
                FileLogLib.FileLog.Error("Ext PTT active high not supported. Defaulting to active low.");
                // Writes to the caller's settings object, so any other holder of the same settings
                // instance also sees ActiveLow from now on.
                settings.TxActiveState = IOActiveState.ActiveLow;
            }

            this.settings = settings;
            
            this.radio = radio;
            this.watchdog = watchdog;
            
            if (settings.EnableVOX)
            {
                iAudioDetection = new VOXAudioDetection(settings.VOXThresholdDb);
            }
            else
            {
                iAudioDetection = new CORInputAudioDetection(settings.RxActiveState, watchdog);
            }

            iAudioDetection.OnStateChange += new Action(iAudioDetection_OnStateChange);

            // 30000 ms is 30 seconds. System.Timers.Timer raises Elapsed on a thread-pool thread,
            // so ConfigWatchdog can run at the same time as calls from other threads.
            this.checkIOStateTimer = new System.Timers.Timer(30000.0);
            this.checkIOStateTimer.Elapsed += new ElapsedEventHandler(checkIOStateTimer_Elapsed);
            this.checkIOStateTimer.Start();
            ConfigWatchdog();

            // Drops PTT at construction so the radio is not left keyed.
            SetTransmitState(false);
        }

        /// <summary>
        /// Stops the COR polarity timer and the detection, and leaves the watchdog.
        /// </summary>
        public void Dispose()
        {
            watchdog.OnAfterInitialize -= watchdog_OnAfterInitialize;
            checkIOStateTimer.Dispose();
            iAudioDetection.Dispose();
        }

        void iAudioDetection_OnStateChange()
        {
            InvokeOnCurrentCallInfoChange();
        }

        void  watchdog_OnAfterInitialize()
        {
            // A reinitialized watchdog may have reset its outputs, so polarity and PTT are applied
            // again.
            ConfigWatchdog();
            SetTransmitState(false);
        }

        void checkIOStateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.ConfigWatchdog();
        }

        void ConfigWatchdog()
        {
            if (settings.RxActiveState == IOActiveState.ActiveHigh)
            {
                this.watchdog.SetOutputCORHighLowState(true);
            }
            else
            {
                this.watchdog.SetOutputCORHighLowState(false);
            }
        }

        /// <summary>
        /// With ActiveLow, the only value the constructor leaves, the PTT output gets txEnabled
        /// unchanged. ActiveHigh would invert it.
        /// </summary>
        void SetTransmitState(bool txEnabled)
        {
            isTransmitting = txEnabled;

            if (settings.TxActiveState == IOActiveState.ActiveHigh)
            {
                this.watchdog.SetOutputPTTState(!txEnabled);
            }
            else
            {
                this.watchdog.SetOutputPTTState(txEnabled);
            }
        }

        void InvokeOnCurrentCallInfoChange()
        {
            if (OnCurrentCallInfoChange != null)
            {
                OnCurrentCallInfoChange(this.radio);
            }
        }

        #region IRadioCall Members
        /// <summary>
        /// The ids are ignored, because every call type keys the same single channel.
        /// </summary>
        public bool PrivateCall(uint privateId)
        {
            return DefaultCall();
        }

        public bool GroupCall(uint groupId)
        {
            return DefaultCall();
        }

        public bool AllCall()
        {
            return DefaultCall();
        }

        public bool DefaultCall()
        {
            // Refuses to key over a busy channel unless TransmitInterrupt is set. For example, if
            // receiving is true and TransmitInterrupt is false, it returns false and PTT stays
            // off.
            if (iAudioDetection.IsReceiving() && settings.TransmitInterrupt == false)
            {
                //
                // the channel is busy. Don't transmit.
                //
                return false;
            }

            this.SetTransmitState(true);
            InvokeOnCurrentCallInfoChange();
            return true;
        }

        public bool EndCall()
        {
            this.SetTransmitState(false);
            InvokeOnCurrentCallInfoChange();
            return true;
        }

        /// <summary>
        /// Alerts are not supported, so this always returns false.
        /// </summary>
        public bool CallAlert(uint privateId)
        {
            return false;
        }

        /// <summary>
        /// Transmit takes priority over receive. The RadioId values are defaults, because this
        /// adapter has no caller ids to report.
        /// </summary>
        public RadioCallInfo GetCurrentCallInfo()
        {
            if (isTransmitting == true)
            {
                return new RadioCallInfo(RadioCallDirection.Tx, new RadioId(), new RadioId());
            }
            else if (iAudioDetection.IsReceiving())
            {
                return new RadioCallInfo(RadioCallDirection.Rx, new RadioId(), new RadioId());
            }
            else
            {
                return new RadioCallInfo(RadioCallDirection.None, new RadioId(), new RadioId());
            }
        }

        public bool IsCalling()
        {
            return isTransmitting;
        }
        #endregion
    }
}
