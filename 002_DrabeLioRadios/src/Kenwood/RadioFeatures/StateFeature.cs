/*
 * Feeds a Kenwood radio's state into the StateEnabledRadioBase flags from two sources. Emergency,
 * horn alert and stun come from status packets on the voice connection. Scan and monitor mirror
 * icons in the radio's display data each time the display updates. Because the base setters fire
 * events only on change, repeated packets or refreshes with the same values raise nothing.
 */
using System;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
    public class StateFeature : StateEnabledRadioBase, IDisposable
	{
		private KenwoodManagedConnection voiceConnection;
		private IGenericDisplayEnabledRadio<Display> display;

		/// <summary>
		/// The voice connection may be null, in which case only the display-driven states update;
		/// Dispose unhooks both handlers.
		/// </summary>
		public StateFeature(KenwoodManagedConnection voiceConnection, IGenericDisplayEnabledRadio<Display> display)
		{
			this.voiceConnection = voiceConnection;
			if (this.voiceConnection != null)
				this.voiceConnection.DataReceived += connection_DataReceived;

			this.display = display;
			this.display.DisplayUpdated += display_DisplayUpdated;
		}

		public void Dispose()
		{
			display.DisplayUpdated -= display_DisplayUpdated;
			if (voiceConnection != null)
				voiceConnection.DataReceived -= connection_DataReceived;
		}

        private void connection_DataReceived(object sender, KenwoodRxPacket packet)
		{
			// These are exact type checks, so subclasses of these packet types are ignored.
			if (packet.GetType() == typeof(Status_EmergencyStatePacket))
			{
				Status_EmergencyStatePacket temp = (Status_EmergencyStatePacket)packet;
				IsEmergency = temp.State;
			}
			if (packet.GetType() == typeof(Status_HornAlertStatePacket))
			{
				Status_HornAlertStatePacket temp = (Status_HornAlertStatePacket)packet;
				IsAlerted = temp.State;
			}
			if (packet.GetType() == typeof(Status_StunStatePacket))
			{
				Status_StunStatePacket temp = (Status_StunStatePacket)packet;
				IsStunned = temp.State;
			}
		}

		private void display_DisplayUpdated(object sender)
		{
			IsScanning = display.DisplayObject.FuncData.ScanIcon;
			IsMonitoring = display.DisplayObject.FuncData.MonIcon;
		}

		/// <summary>
		/// Resets the five flags to false, which raises change events for any flag that was true;
		/// PowerLevel is left as it is.
		/// </summary>
		public override void ReloadStateSession()
		{
			IsAlerted = false;
			IsEmergency = false;
			IsMonitoring = false;
			IsScanning = false;
			IsStunned = false;
		}
	}
}
