/*
 * Tracks the current voice call of a generic transceiver and forwards call commands to it. It
 * raises OnCurrentCallInfoChange with the parent radio whenever the call changes. Sound-state and
 * caller-ID events from the transceiver both end up in ProcessCallerId. Sound-state changes wait
 * on a cancellable timer, so a caller-ID event that arrives shortly after can supply the real IDs
 * first. Event hooks exist only when the transceiver supports voice, and command methods then
 * return false.
 */
using System;
using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.RadioFeatures;
using Shared;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.Models;
using Microsoft.Win32;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
    public class GenericRadioCall : IRadioCall
    {
        public event IRadioDel OnCurrentCallInfoChange;
        private IRadio parent;
        private IGenericTransceiver transceiver;
        private IVoiceEnabledRadio transceiverVoice;
        private IGenericRadioIdConverter idConverter;
        private RadioCallInfo currentCall;
        private RadioCallInfo detectedCall;
        private bool currentCallIsNotified;
        private SoundState lastState;
        private DelayedCallback delayedCallerIdCallback;

        public GenericRadioCall(IRadio parent, IGenericTransceiver transceiver, IGenericRadioIdConverter idConverter)
        {
            // Starts with an empty call, so GetCurrentCallInfo never returns null.
            this.currentCall = new RadioCallInfo(RadioCallDirection.None, new RadioId(), new RadioId());
            this.parent = parent;
            this.transceiver = transceiver;
            this.transceiverVoice = transceiver as IVoiceEnabledRadio;
            this.idConverter = idConverter;
            if (transceiverVoice != null)
                this.transceiver.TransceiverConnected += transceiver_TransceiverConnected;
            // If the transceiver is already connected, no connect event will come, so the hooks
            // are made at once.
            if(transceiverVoice != null && transceiver.IsConnected)
                transceiver_TransceiverConnected();
        }
    
        public void Dispose()
        {
            if (transceiverVoice != null)
            {
                transceiverVoice.SoundStateChanged -= transceiverVoice_SoundStateChanged;
                transceiverVoice.GenericCallerIdChanged -= transceiverVoice_CallerIdChanged;
            }
            if (transceiver != null)
            {
                transceiver.TransceiverConnected -= transceiver_TransceiverConnected;
            }
        }

        void transceiver_TransceiverConnected()
        {
            // Each handler is removed before it is added. Repeated connect events therefore leave
            // exactly one subscription and no duplicate notifications.
            transceiverVoice.SoundStateChanged -= transceiverVoice_SoundStateChanged;
            transceiverVoice.SoundStateChanged += transceiverVoice_SoundStateChanged;
            transceiverVoice.GenericCallerIdChanged -= transceiverVoice_CallerIdChanged;
            transceiverVoice.GenericCallerIdChanged += transceiverVoice_CallerIdChanged;
        }

        void transceiverVoice_SoundStateChanged(SoundState state)
        {
            if (state == SoundState.Idle)
            {
                StopDelayedCallback();
                // Each state change replaces any pending timer. Receiving waits longer, 700 ms
                // against 200 ms, to give the caller-ID event time to arrive first.
                this.delayedCallerIdCallback = DelayedCallback.Invoke(TimeSpan.FromMilliseconds(200), new Action<SoundState>(ProcessCallerId), state);
            }
            else if (state == SoundState.Receiving)
            {
                StopDelayedCallback();
                this.delayedCallerIdCallback = DelayedCallback.Invoke(TimeSpan.FromMilliseconds(700), new Action<SoundState>(ProcessCallerId), state);
            }
            else
            {
                StopDelayedCallback();
                this.delayedCallerIdCallback = DelayedCallback.Invoke(TimeSpan.FromMilliseconds(200), new Action<SoundState>(ProcessCallerId), state);
            }
        }

        void transceiverVoice_CallerIdChanged(object sender, IGenericRadioId fromRadioId, IGenericRadioId toRadioId, CallType type, bool isActivated, bool isIncoming)
        {
            if (isActivated)
            {
                IChannelEnabledRadio t = transceiver as IChannelEnabledRadio;
                bool areWeDigital = t.IsCurrentlyDigital;
                // The channel's current digital or analog mode decides how the generic IDs are
                // converted.
                detectedCall = new RadioCallInfo(isIncoming ? RadioCallDirection.Incomming : RadioCallDirection.Outgoing, idConverter.ConvertToRadioId(fromRadioId, areWeDigital), idConverter.ConvertToRadioId(toRadioId, areWeDigital));
                SoundState currentState = isIncoming ? SoundState.Receiving : SoundState.Sending;
                // Handled at once, without a timer, because the caller ID is already known.
                ProcessCallerId(currentState);
            }
            else
            {
                ProcessCallerId(SoundState.Idle);
            }
        }

        private void StopDelayedCallback()
        {
            if (this.delayedCallerIdCallback != null)
            {
                this.delayedCallerIdCallback.Stop();
                this.delayedCallerIdCallback = null;
            }
        }

        private void ProcessCallerId(SoundState state)
        {
            // Repeated states with no new caller ID are dropped, so listeners hear each change only once.
            if (lastState == state && (state == SoundState.Idle || ReferenceEquals(currentCall, detectedCall))) return;
            // Cancels a pending timer so an earlier sound-state event cannot re-run this method
            // after the caller ID has been handled.
            StopDelayedCallback();

            if (state == SoundState.Idle)
            {
                detectedCall = null;
                currentCall = new RadioCallInfo(RadioCallDirection.None, new RadioId(), new RadioId());
            }
            else
            {
                if (detectedCall == null)
                {
                    RadioCallDirection direction = state == SoundState.Receiving ? RadioCallDirection.Incomming : RadioCallDirection.Outgoing;
                    // No caller ID arrived, so both IDs are placeholders of 0; the direction comes
                    // from the sound state.
                    detectedCall = new RadioCallInfo(direction, new RadioId(0, RadioIdType.Private, RadioIdDisplayType.Dec), new RadioId(0, RadioIdType.Default, RadioIdDisplayType.Dec));
                }
                currentCall = detectedCall;
            }

            if (OnCurrentCallInfoChange != null)
                OnCurrentCallInfoChange(parent);
            // lastState is updated only after listeners are told, and only when the call actually
            // changed.
            lastState = state;
        }

        public void StopListeningToCall()
        {
            if (transceiverVoice == null) return;
            transceiverVoice.StopListeningToCall();
        }

        public bool DefaultCall()
        {
            if (transceiverVoice == null) return false;
            // Returns the transceiver's own success result; false also when voice is unsupported.
            return transceiverVoice.StartDefaultCall();
        }

        public bool PrivateCall(uint privateId)
        {
            if (transceiverVoice == null) return false;
            IChannelEnabledRadio t = transceiver as IChannelEnabledRadio;
            // The private ID is converted for the current digital or analog mode before the call
            // starts.
            return transceiverVoice.StartSelectiveCall(idConverter.ConvertToGenericRadioId(privateId, RadioIdType.Private, t.IsCurrentlyDigital));
        }

        public bool GroupCall(uint groupId)
        {
            if (transceiverVoice == null) return false;
            IChannelEnabledRadio t = transceiver as IChannelEnabledRadio;
            return transceiverVoice.StartSelectiveCall(idConverter.ConvertToGenericRadioId(groupId, RadioIdType.Group, t.IsCurrentlyDigital));
        }

        public bool AllCall()
        {
            // All calls are not supported here, so this always returns false.
            return false;
        }

        public bool EndCall()
        {
            if (transceiverVoice == null) return false;
            // Ending a call un-keys the transceiver.
            return transceiverVoice.DeKeyRadio();
        }

        public bool CallAlert(uint privateId)
        {
            // Call alerts are not supported, so this always returns false.
            return false;
        }

        public RadioCallInfo GetCurrentCallInfo()
        {
            return currentCall;
        }

        public bool IsCalling()
        {
            if (transceiverVoice == null) return false;
            // True only while the transceiver is transmitting; receiving or idle gives false.
            return transceiverVoice.State == SoundState.Sending;
        }
    }
}
