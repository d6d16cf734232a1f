using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models;
using ValneTia.Logging;
using System;

namespace DrabeLio.Radios.Common.RadioFeatures {
	public abstract class VoiceEnabledRadioBase<TRadioIdType, TCommandResponseType> : IGenericVoiceEnabledRadio<TRadioIdType, TCommandResponseType>, IVoiceEnabledRadio
		where TRadioIdType : class, IGenericRadioId
		where TCommandResponseType : struct, IConvertible {
		#region Events
		public delegate void CallerIdChangedHandler(object sender, TRadioIdType fromRadioId, TRadioIdType toRadioId, CallType type, bool isActivated, bool isIncoming);
		/// <summary>
		/// Called when the caller ID changes.
		/// </summary>
		public event CallerIdChangedHandler CallerIdChanged;
		/// <summary>
		/// Called when the sound state changes to idle, sending, or receiving.
		/// </summary>
		public event SoundStateChangedHandler SoundStateChanged;
		/// <summary>
		/// Called when the caller ID changes.
		/// </summary>
		public event GenericCallerIdChangedHandler GenericCallerIdChanged;
		#endregion

		#region Fields
		private SoundState state;
		#endregion

		#region Properties
		/// <summary>
		/// The radio's current sound state (idle, sending, or receiving).
		/// </summary>
		public SoundState State {
			get { return state; }
			protected set {
				// The old state is read before it is overwritten, so LastCallTime marks the moment
				// the radio leaves Receiving, i.e. when an incoming call ended. Assigning first
				// would lose that.
				if(state != value) {
					// Determine the call time.
					if(state == SoundState.Receiving)
						LastCallTime = DateTime.UtcNow;
					// Set the state.
					state = value;
					Logger.Debug("The sound state has changed to " + state.ToString() + ".");
					// Fire the event.
					if(SoundStateChanged != null)
						SoundStateChanged(value);
				}
			}
		}
		/// <summary>
		/// The radio id of the most recent caller.
		/// </summary>
		protected TRadioIdType LastCall { get; set; }
		/// <summary>
		/// The time the last call ended.
		/// </summary>
		protected DateTime LastCallTime { get; private set; }
		#endregion

		#region Methods
		#region Call/Talk Helpers
		/// <summary>
		/// Runs the talk action if the radio's state is sending.
		/// </summary>
		protected TCommandResponseType? DoTalkActionIfRadioSending(Func<TCommandResponseType> talk_action) {
			// A null return means the action was not invoked, which callers can tell apart from a
			// device response.
			TCommandResponseType? response = null;
			if(State == SoundState.Sending) {
				response = talk_action.Invoke();
			} else {
				Logger.Debug("Action failed. The radio isn't transmitting.");
			}
			return response;
		}
		/// <summary>
		/// Runs the talk action if the radio's state is idle or receiving.
		/// </summary>
		protected TCommandResponseType? DoTalkActionIfRadioOpen(Func<TCommandResponseType> talk_action) {
			TCommandResponseType? response = null;
			// Receiving counts as open, so a transmission can start while a call is being heard.
			if(State == SoundState.Idle || State == SoundState.Receiving) {
				response = talk_action.Invoke();
			} else {
				Logger.Debug("Action failed. The radio is busy.");
			}
			return response;
		}
		/// <summary>
		/// Runs the talk action if the radio's state is idle or receiving.
		/// </summary>
		protected TCommandResponseType? DoTalkActionIfRadioOpen(Func<TRadioIdType, TCommandResponseType> talk_action, TRadioIdType radioId) {
			// The null check comes before the state check, so a missing id throws even when the
			// radio is busy.
			if(radioId == null) throw new ArgumentNullException("radioId");
			TCommandResponseType? response = null;
			if(State == SoundState.Idle || State == SoundState.Receiving) {
				response = talk_action.Invoke(radioId);
			} else {
				Logger.Debug("Action failed. The radio is busy.");
			}
			return response;
		}
		#endregion

		#region On...Action
		protected abstract TCommandResponseType DoKeyRadio();
		protected abstract TCommandResponseType DoDeKeyRadio();
		protected abstract TCommandResponseType DoStartSelectiveCall(TRadioIdType radioId);
		protected abstract TCommandResponseType DoStartDefaultCall();
		/// <summary>
		/// This maps a device response to success or failure for the bool-returning interface
		/// members.
		/// </summary>
		protected abstract bool DetermineIfResultIsSuccess(TCommandResponseType response);
		/// <summary>
		/// Stops trying to listen to a call that is no longer in progress.
		/// </summary>
		public void StopListeningToCall() {
			// Only Receiving is dropped back to Idle. A Sending radio is left as it is.
			if(State == SoundState.Receiving) {
				Logger.Debug("Silence was detected and surpassed threshold. Call dropped.");
				// Reset the state of the radio so that it is ready to send and receive again.
				State = SoundState.Idle;
			}
		}
		#endregion

		/// <summary>
		/// Called when the Caller ID changes.
		/// </summary>
		protected void OnCallerIdChanged(TRadioIdType fromRadioId, TRadioIdType toRadioId, CallType type, bool isActivated, bool isIncoming) {
			// Both events get the same arguments, so handlers of either form see every change.
			if(CallerIdChanged != null)
				CallerIdChanged(this, fromRadioId, toRadioId, type, isActivated, isIncoming);
			if(GenericCallerIdChanged != null)
				GenericCallerIdChanged(this, fromRadioId, toRadioId, type, isActivated, isIncoming);
		}
		#endregion

		#region Voice Features (Generic)
		/// <summary>
		/// Keys the radio for transmitting.
		/// </summary>
		public TCommandResponseType? KeyRadio() {
			return this.DoTalkActionIfRadioOpen(this.DoKeyRadio);
		}

		/// <summary>
		/// De-keys the radio to stop transmitting.
		/// </summary>
		public TCommandResponseType? DeKeyRadio() {
			// De-keying skips the state check, so it runs in any state and its result is never
			// null.
			return this.DoDeKeyRadio();
		}

		/// <summary>
		/// Starts a selective call to the specified radio.
		/// </summary>
		public TCommandResponseType? StartSelectiveCall(TRadioIdType radioId) {
			TCommandResponseType? response = this.DoTalkActionIfRadioOpen(this.DoStartSelectiveCall, radioId);
			// A non-null response only means the state allowed the call to run. LastCall is stored
			// even if the response itself reports failure.
			if(response != null)
				// Set the last call so that it can be used later if desired.
				LastCall = radioId;
			return response;
		}

		/// <summary>
		/// Starts the default call for this radio.
		/// </summary>
		public TCommandResponseType? StartDefaultCall() {
			return this.DoTalkActionIfRadioOpen(this.DoStartDefaultCall);
		}

		/// <summary>
		/// Begins a call on the radio to the radio that was most recently called.
		/// Fails if no call was made before.
		/// </summary>
		public TCommandResponseType? StartResponseCall() {
			// LastCall is only set by a selective call that ran, so before one has run this passes
			// null and throws ArgumentNullException rather than returning null.
			return this.DoTalkActionIfRadioOpen(this.DoStartSelectiveCall, this.LastCall);
		}
		#endregion

		#region Voice Features (Non-Generic)
		bool IVoiceEnabledRadio.KeyRadio() {
			var response = KeyRadio();
			// A null response means the state check refused the action. Only a non-null response
			// is judged by the device-specific success test.
			return response != null && DetermineIfResultIsSuccess(response.Value);
		}
		bool IVoiceEnabledRadio.DeKeyRadio() {
			var response = DeKeyRadio();
			return response != null && DetermineIfResultIsSuccess(response.Value);
		}
		bool IVoiceEnabledRadio.StartDefaultCall() {
			var response = StartDefaultCall();
			return response != null && DetermineIfResultIsSuccess(response.Value);
		}
		bool IVoiceEnabledRadio.StartResponseCall() {
			var response = StartResponseCall();
			return response != null && DetermineIfResultIsSuccess(response.Value);
		}
		public bool StartSelectiveCall(IGenericRadioId radioId) {
			// An id that is not a TRadioIdType becomes null through the "as" cast, which makes the
			// open-check overload throw ArgumentNullException instead of returning false.
			var response = StartSelectiveCall(radioId as TRadioIdType);
			return response != null && DetermineIfResultIsSuccess(response.Value);
		}
		#endregion

		/// <summary>
		/// Reloads the voice session.
		/// Useful for resetting the session if the device has gone idle or had some sort of error.
		/// </summary>
		public virtual void ReloadVoiceSession() {
		}
	}
}
