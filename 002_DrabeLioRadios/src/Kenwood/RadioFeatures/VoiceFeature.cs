/*
 * Runs the voice side of the radio: it turns received call and caller-id packets into State
 * changes and OnCallerIdChanged notifications, and sends the key, de-key and selective-call
 * packets. A one-shot 70 ms timer starts when the audio mute state packet reports true. If no call
 * packet stops the timer first, it reports a receive from an unknown caller. LastCall holds the id
 * that de-key and default-call logic refer back to. Call Dispose to detach the packet handler from
 * the connection.
 */
using System;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Models;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
	/// <summary>
	/// Feature class that wraps outbound and inbound voice calls.
	/// </summary>
	public class VoiceFeature : VoiceEnabledRadioBase<KenwoodRadioId, ResponseCode>, IDisposable
	{
		/// <summary>
		/// May be null. Every send method then returns ResponseCode.Fail, and no handler is
		/// attached.
		/// </summary>
		KenwoodManagedConnection voiceConnection;
		IChannelEnabledRadio channels;
		RadioConfig config;
		/// <summary>
		/// Null when no receive wait is pending. It is only replaced or cleared under lock(this).
		/// </summary>
		System.Threading.Timer receiveWaitTimer = null;

		/// <summary>
		/// The handler is attached only for a non-null connection. LastCall starts as an empty id
		/// rather than null.
		/// </summary>
		public VoiceFeature(KenwoodManagedConnection voiceConnection, IChannelEnabledRadio channels, RadioConfig config)
		{
			this.voiceConnection = voiceConnection;
			if (voiceConnection != null) this.voiceConnection.DataReceived += new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
			this.channels = channels;
			this.config = config;
			this.LastCall = new KenwoodRadioId();
		}

		public void Dispose()
		{
			// A new delegate for the same method and instance compares equal, so this removes the
			// handler added in the constructor.
			if (voiceConnection != null) voiceConnection.DataReceived -= new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
		}

		/// <summary>
		/// Matching is by exact runtime type, so subclasses of these packet types and any other
		/// packets are ignored.
		/// </summary>
		void connection_DataReceived(object sender, KenwoodRxPacket packet)
		{
			if (packet.GetType() == typeof(Radio_AudioMuteStatePacket))
			{
				ProcessAudioStatePacket((Radio_AudioMuteStatePacket)packet);
			}
			if (packet.GetType() == typeof(Radio_GroupCallPacket))
			{
				ProcessGroupCallPacket((Radio_GroupCallPacket)packet);
			}
			if (packet.GetType() == typeof(Radio_IndividualCallStartedPacket))
			{
				ProcessIndividualCallStartedPacket((Radio_IndividualCallStartedPacket)packet);
			}
			if (packet.GetType() == typeof(Radio_IndividualCallEndedPacket))
			{
				ProcessIndividualCallEndedPacket((Radio_IndividualCallEndedPacket)packet);
			}
			if (packet.GetType() == typeof(Radio_DigitalSelectiveCallPacket))
			{
				ProcessDigitalSelectiveCallPacket((Radio_DigitalSelectiveCallPacket)packet);
			}
			if (packet.GetType() == typeof(Radio_CallerIdPacket))
			{
				ProcessCallerIdPacket((Radio_CallerIdPacket)packet);
			}
			if (packet.GetType() == typeof(Radio_DigitalCallerIdPacket))
			{
				ProcessDigitalCallerIdPacket((Radio_DigitalCallerIdPacket)packet);
			}
		}

		void ProcessAudioStatePacket(Radio_AudioMuteStatePacket packet)
		{
			// A true state starts or restarts the 70 ms wait for caller id. A false state cancels
			// it and reports the end of the receive on LastCall with an empty target.
			if (packet.State) ResetTimer();
			else
			{
				StopTimer();
				OnCallerIdChanged(this.LastCall, new KenwoodRadioId(), CallType.Group, false, true);
			}
		}

		private void StopTimer()
		{
			// Monitor locks are reentrant, so ResetTimer can call this while it already holds the
			// same lock.
			lock (this)
			{
				if (receiveWaitTimer != null) receiveWaitTimer.Dispose();
				receiveWaitTimer = null;
			}
		}

		private void ResetTimer()
		{
			lock (this)
			{
				StopTimer();
				// Due time is 70 ms and the period is Infinite, so the timer fires once unless a
				// call packet stops it first.
				receiveWaitTimer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerCallback), null, 70, System.Threading.Timeout.Infinite);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. It marks the radio as receiving, clears LastCall to an
		/// empty id and reports an active group call with no known caller.
		/// </summary>
		private void TimerCallback(object state)
		{
			StopTimer();
			ValneTia.Logging.Logger.Debug("Receive timer timed out waiting for PTT ID.");
			this.State = SoundState.Receiving;
			this.LastCall = new KenwoodRadioId();
			OnCallerIdChanged(this.LastCall, new KenwoodRadioId(), CallType.Group, true, true);
		}

		void ProcessGroupCallPacket(Radio_GroupCallPacket packet)
		{
			ValneTia.Logging.Logger.Debug("Radio_GroupCallPacket: " + packet.IsActive + ", " + packet.SourceFleet + ", " + packet.SourceId + ", " + packet.TargetFleet + ", " + packet.TargetId);
			// Inactive packets are ignored. An active one cancels the anonymous-receive timer and
			// stores the target group as LastCall.
			if (packet.IsActive)
			{
				StopTimer();
				KenwoodRadioId source = new KenwoodRadioId();
				source.AnalogFleetId = packet.SourceFleet;
				source.AnalogUnitId = packet.SourceId;
				KenwoodRadioId target = new KenwoodRadioId();
				target.AnalogFleetId = packet.TargetFleet;
				target.AnalogUnitId = packet.TargetId;
				this.LastCall = target;
				this.State = SoundState.Receiving;
				OnCallerIdChanged(source, target, CallType.Group, packet.IsActive, true);
			}
		}

		/// <summary>
		/// Reports a private call addressed to this radio, so the target is built from the radio's
		/// own analog fleet and id in config. LastCall is left unchanged.
		/// </summary>
		void ProcessIndividualCallStartedPacket(Radio_IndividualCallStartedPacket packet)
		{
			StopTimer();
			ValneTia.Logging.Logger.Debug("Radio_IndividualCallStartedPacket: " + packet.SourceFleet + ", " + packet.SourceId);
			KenwoodRadioId source = new KenwoodRadioId();
			source.AnalogFleetId = packet.SourceFleet;
			source.AnalogUnitId = packet.SourceId;
			KenwoodRadioId target = new KenwoodRadioId();
			target.AnalogFleetId = config.OwnAnalogFleet;
			target.AnalogUnitId = config.OwnAnalogIid;
			this.State = SoundState.Receiving;
			OnCallerIdChanged(source, target, CallType.Private, true, true);
		}

		void ProcessIndividualCallEndedPacket(Radio_IndividualCallEndedPacket packet)
		{

		}

		void ProcessDigitalSelectiveCallPacket(Radio_DigitalSelectiveCallPacket packet)
		{
			ValneTia.Logging.Logger.Debug("Radio_DigitalSelectiveCallPacket: " + packet.IsActive + ", " + packet.SourceType + ", " + packet.SourceId + ", " + packet.TargetType + ", " + packet.TargetId);
			if (packet.IsActive)
			{
				StopTimer();
				CallType callType = CallType.Group;
				KenwoodRadioId source = new KenwoodRadioId();
				source.DigitalUnitIdType = packet.SourceType;
				source.DigitalUnitId = packet.SourceId;
				KenwoodRadioId target = new KenwoodRadioId();
				target.DigitalUnitIdType = packet.TargetType;
				target.DigitalUnitId = packet.TargetId;

				// A Unit target means a private call to a unit. LastCall then becomes the caller
				// so a reply goes back to them; otherwise it becomes the called group.
				if (packet.TargetType == DigitalIdType.Unit)
				{
					callType = CallType.Private;
					this.LastCall = source;
				}
				else
				{
					this.LastCall = target;
				}
				this.State = SoundState.Receiving;
				OnCallerIdChanged(source, target, callType, packet.IsActive, true);
			}
		}

		void ProcessCallerIdPacket(Radio_CallerIdPacket packet)
		{
			ValneTia.Logging.Logger.Debug("Radio_CallerIdPacket: " + packet.IsActive + ", " + packet.SourceFleet + ", " + packet.SourceId + ", " + packet.TargetFleet + ", " + packet.TargetId);
			if (packet.IsActive)
			{
				StopTimer();
				int TargetId = 0;
				// The target id is kept only when the target differs from the source. For example,
				// source 100-2001 with target 100-2001 gives id 0 and a Group call. Target
				// 100-2002 keeps 2002 and, with fleet 100 nonzero, gives a Private call.
				if (packet.TargetFleet != packet.SourceFleet || packet.TargetId != packet.SourceId) TargetId = packet.TargetId;

				CallType callType = CallType.Private;
				if (packet.TargetFleet == 0 || TargetId == 0) callType = CallType.Group;

				KenwoodRadioId source = new KenwoodRadioId();
				source.AnalogFleetId = packet.SourceFleet;
				source.AnalogUnitId = packet.SourceId;
				KenwoodRadioId target = new KenwoodRadioId();
				target.AnalogFleetId = packet.TargetFleet;
				target.AnalogUnitId = TargetId;
				this.State = SoundState.Receiving;
				OnCallerIdChanged(source, target, callType, packet.IsActive, true);
			}
		}

		void ProcessDigitalCallerIdPacket(Radio_DigitalCallerIdPacket packet)
		{
			ValneTia.Logging.Logger.Debug("Radio_DigitalCallerIdPacket: " + packet.IsActive + ", " + packet.SourceType + ", " + packet.SourceId + ", " + packet.TargetType + ", " + packet.TargetId);
			if (packet.IsActive)
			{
				StopTimer();
				int TargetId = packet.TargetId;
				DigitalIdType TargetType = packet.TargetType;
				// Only the ids are compared, not their types. Equal ids are reported as a zero
				// target. Every call here is reported as Group, and LastCall is not updated.
				if (packet.SourceId == packet.TargetId) TargetId = 0;

				KenwoodRadioId source = new KenwoodRadioId();
				source.DigitalUnitIdType = packet.SourceType;
				source.DigitalUnitId = packet.SourceId;
				KenwoodRadioId target = new KenwoodRadioId();
				target.DigitalUnitIdType = TargetType;
				target.DigitalUnitId = TargetId;
				this.State = SoundState.Receiving;
				OnCallerIdChanged(source, target, CallType.Group, packet.IsActive, true);
			}
		}

		protected override ResponseCode DoKeyRadio()
		{
			if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

			KenwoodTxPacketResponse response;
			// On analog channels with begin-of-transmission ANI configured, it keys with a
			// selective call carrying this radio's own fleet and id. Otherwise the config chooses
			// between a plain start call and one that follows the channel settings.
			if ((!channels.IsCurrentlyDigital) && channels.IsAniConfigured_BOT) response = voiceConnection.Send(new Radio_StartSelectiveCallPacket(config.OwnAnalogFleet, config.OwnAnalogIid));
			else
			{
				if (!config.FollowChannelSettings)
					response = voiceConnection.Send(new Radio_StartCallPacket());
				else
					response = voiceConnection.Send(new Radio_StartFollowSettingsCallPacket());
			}

			// A failure leaves State unchanged and raises no notification. Only the radio's code
			// is returned.
			if (response.Response != ResponseCode.Success)
			{
				ValneTia.Logging.Logger.Debug("All call failed. Radio returned " + response.Response.ToString());
			}
			else
			{
				this.State = SoundState.Sending;
				ValneTia.Logging.Logger.Debug("All call started.");
				KenwoodRadioId source = new KenwoodRadioId();
				source.DigitalUnitIdType = DigitalIdType.Unit;
				source.DigitalUnitId = config.OwnDigitalId;
				source.AnalogFleetId = config.OwnAnalogFleet;
				source.AnalogUnitId = config.OwnAnalogIid;
				KenwoodRadioId target = new KenwoodRadioId();
				target.DigitalUnitIdType = DigitalIdType.Group;
				target.DigitalUnitId = 0;
				target.AnalogFleetId = 0;
				target.AnalogUnitId = 0;
				// After a successful key, LastCall becomes an all-zero group id.
				this.LastCall = target;
				OnCallerIdChanged(source, target, CallType.Group, true, false);
			}
			return response.Response;
		}

		protected override ResponseCode DoDeKeyRadio()
		{
			if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

			ValneTia.Logging.Logger.Debug("Call ended.");

			KenwoodTxPacketResponse response;
			// The end-of-transmission ANI flag is checked separately from the begin flag used when
			// keying. Each end packet is sent twice, and only the first response is kept.
			if ((!channels.IsCurrentlyDigital) && channels.IsAniConfigured_EOT)
			{
				response = voiceConnection.Send(new Radio_EndSelectiveCallPacket(config.OwnAnalogFleet, config.OwnAnalogIid));
				// resend just to be on the safe side...
				voiceConnection.Send(new Radio_EndSelectiveCallPacket(config.OwnAnalogFleet, config.OwnAnalogIid));
			}
			else
			{
				if (!config.FollowChannelSettings)
				{
					response = voiceConnection.Send(new Radio_EndCallPacket());
					// resend just to be on the safe side...
					voiceConnection.Send(new Radio_EndCallPacket());
				}
				else
				{
					response = voiceConnection.Send(new Radio_EndFollowSettingsCallPacket());
					// resend just to be on the safe side...
					voiceConnection.Send(new Radio_EndFollowSettingsCallPacket());
				}
			}

			// State returns to Idle only on success. The end-of-call notification on LastCall is
			// raised whether or not the send succeeded.
			if (response.Response == ResponseCode.Success) this.State = SoundState.Idle;

			OnCallerIdChanged(this.LastCall, new KenwoodRadioId(), CallType.Group, false, false);

			return response.Response;
		}

		protected override ResponseCode DoStartSelectiveCall(KenwoodRadioId radioId)
		{
			if (voiceConnection == null || !voiceConnection.IsOpen)
			{
				ValneTia.Logging.Logger.Debug("Call failed. Connection disconnected.");
				return ResponseCode.Fail;
			}

			// Self-calls are refused. On digital channels only DigitalUnitId is compared; on
			// analog channels both fleet and unit must match. For example, own 100-2001 and a
			// target of 100-2001 gives Fail.
			if (channels.IsCurrentlyDigital && config.OwnDigitalId == radioId.DigitalUnitId)
			{
				ValneTia.Logging.Logger.Debug("Call failed. You cannot call yourself.");
				return ResponseCode.Fail;
			}

			if (!channels.IsCurrentlyDigital && config.OwnAnalogFleet == radioId.AnalogFleetId && config.OwnAnalogIid == radioId.AnalogUnitId)
			{
				ValneTia.Logging.Logger.Debug("Call failed. You cannot call yourself.");
				return ResponseCode.Fail;
			}

			ResponseCode returnValue = ResponseCode.Fail;

			try
			{
				KenwoodTxPacketResponse response = null;
				string message = "";

				// An exception from the verify calls or the send is logged in the catch below, and
				// the method then returns Fail.
				if (channels.IsCurrentlyDigital)
				{
					channels.VerifyDigital();
					response = voiceConnection.Send(new Radio_StartDigitalSelectiveCallPacket(radioId.DigitalUnitIdType, radioId.DigitalUnitId));
					message = "Outbound selective call started with " + radioId.DigitalUnitIdType + " " + radioId.DigitalUnitId + ".";
				}
				else
				{
					channels.VerifyAnalog();
					response = voiceConnection.Send(new Radio_StartSelectiveCallPacket(radioId.AnalogFleetId, radioId.AnalogUnitId));
					message = "Outbound selective call started with " + radioId.AnalogFleetId + "-" + radioId.AnalogUnitId + ".";
				}

				if (response.Response == ResponseCode.Success)
				{
					ValneTia.Logging.Logger.Debug(message);
					this.State = SoundState.Sending;
					returnValue = response.Response;
					KenwoodRadioId source = new KenwoodRadioId();
					source.DigitalUnitIdType = DigitalIdType.Unit;
					source.DigitalUnitId = config.OwnDigitalId;
					source.AnalogFleetId = config.OwnAnalogFleet;
					source.AnalogUnitId = config.OwnAnalogIid;
					// On success LastCall becomes the called id, which a later default call can
					// respond to.
					this.LastCall = radioId;
					OnCallerIdChanged(source, radioId, CallType.Group, true, false);
				}
				else
				{
					ValneTia.Logging.Logger.Debug("Selective call failed. Radio returned " + response.Response.ToString());
				}
			}
			catch (Exception ex)
			{
				ValneTia.Logging.Logger.Debug("Error with call: " + ex.Message);
				ValneTia.Logging.Logger.Debug(ex.StackTrace);
			}
			return returnValue;
		}

		/// <summary>
		/// Sends a call that attempts to send a default All Call (analog) or Group Call (digital).
		/// </summary>
		protected override ResponseCode DoStartDefaultCall()
		{
			if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

			ResponseCode response = ResponseCode.Fail;
			// The idle limit depends on the mode. For example, with a FleetSyncResetTimer of 10, a
			// last call 4 s ago takes the respond path, while one 12 s ago or a null LastCall keys
			// the radio.
			int timeoutSeconds = (channels.IsCurrentlyDigital ? config.NxdnResetTimer : config.FleetSyncResetTimer);
			double idleTimeSeconds = (DateTime.UtcNow - this.LastCallTime).TotalSeconds;

			ValneTia.Logging.Logger.Debug("Trying to simulate a default call...");

			// As there's no audio packet to tell us when a call is over (yet) when in All Call mode,
			// we can make an assumption here that if there's been no activity for a whole Fleet Sync Reset Timer, then
			// we can send an actual All Call. 
			if (this.LastCall == null || idleTimeSeconds >= timeoutSeconds)
			{
				ValneTia.Logging.Logger.Debug("Attempting to key radio...");
				response = DoKeyRadio();
			}
			// Otherwise, let's simulate a call by just keying the radio (All Call mode) 
			// or sending an outbound Private Call in Follow Settings mode to the last individual heard. Pretty slick.
			else
			{
				ValneTia.Logging.Logger.Debug("Attempting to respond to previous call...");
				response = StartResponseCall().Value;
			}
			// When the key path ran, DoKeyRadio has already set LastCall and raised this same
			// notification on success, so it is raised a second time here.
			if (response == ResponseCode.Success)
			{
				ValneTia.Logging.Logger.Debug("Default call was successful.");
				KenwoodRadioId source = new KenwoodRadioId();
				source.DigitalUnitIdType = DigitalIdType.Unit;
				source.DigitalUnitId = config.OwnDigitalId;
				source.AnalogFleetId = config.OwnAnalogFleet;
				source.AnalogUnitId = config.OwnAnalogIid;
				KenwoodRadioId target = new KenwoodRadioId();
				target.DigitalUnitIdType = DigitalIdType.Group;
				target.DigitalUnitId = 0;
				target.AnalogFleetId = 0;
				target.AnalogUnitId = 0;
				this.LastCall = target;
				OnCallerIdChanged(source, target, CallType.Group, true, false);
			}
			else
			{
				ValneTia.Logging.Logger.Debug("Default call failed.");
			}

			return response;
		}

		protected override bool DetermineIfResultIsSuccess(ResponseCode response)
		{
			// Only ResponseCode.Success counts as success; every other code is a failure.
			return (response == ResponseCode.Success);
		}

		public override void ReloadVoiceSession()
		{
			this.State = SoundState.Idle;
			// A null LastCall makes the next default call key the radio instead of responding to a
			// previous call.
			this.LastCall = null;
			// This send checks only that a connection exists, not that it is open.
			if (voiceConnection != null) this.voiceConnection.Send(new Report_ToggleSquelchPacket());
		}
	}
}
