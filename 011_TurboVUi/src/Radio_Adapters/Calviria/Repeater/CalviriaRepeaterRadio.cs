/*
 * Builds the full stack for a Calviria repeater and exposes it as an IRadio. CreateFromSettings
 * turns the file settings into a server configuration: slot target, signal encoding, default call,
 * registration interval and the analog and per-slot digital ports. The constructor then creates
 * one repeater server and wires each IRadio feature adapter to the server's matching service. The
 * call, function, GPS, text and remote-control adapters share the repeater's CAI network id.
 * Dispose disconnects and disposes the server first, then disposes the adapters.
 */
using System;
using Calviria.Repeater;
using PriroDex;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
	// Repeater Radio component manages full RadioStack for Calviria Repeaters.  This class is a factory
	// to create the RadioStack and wire all the radio features to an IRadio object.
	internal class CalviriaRepeaterRadio : IRadio, IDisposable
	{
		private readonly CalviriaRepeaterServer server;

		// Constructor that creates all the dependencies needed to run this radio.
		public CalviriaRepeaterRadio(CalviriaRepeaterTurboConfig config)
		{
			CalviriaRepeaterConfig serverConfig = config.ServerConfig;
			// One time source and one socket factory are created per radio and handed only to the
			// server.
			ServerTimeSource timeSource = new ServerTimeSource();

			HSTRPSocketFactory socketFactory = new HSTRPSocketFactory();
			byte caiNetworkId = serverConfig.RepeaterNetworkInfo.RepeaterCaiNetworkId;
			server = new CalviriaRepeaterServer(serverConfig, socketFactory, timeSource);
			this.Connection = new CalviriaRepeaterRadioConnectionAdapter(server);
			// The call and function adapters both receive the server's CallControl, and the output
			// stream factory receives it as well, so all three act on the same call-control
			// service.
			this.Call = new CalviriaRepeaterRadioCallAdapter(this, server.CallControl, caiNetworkId, serverConfig.DefaultCallId, serverConfig.DefaultCallType);
			this.Functions = new CalviriaRepeaterRadioFuncAdapter(this, server.ChannelManager, server.CallControl);
			this.GPS = new CalviriaRepeaterGPSAdapter(caiNetworkId, config.GpsTriggerTravelDistance, server.GpsService);
			this.TextMsg = new CalviriaRepeaterTextMessageAdapter(caiNetworkId, serverConfig.RepeaterNetworkInfo.RepeaterID, server.TextMessageManager);
			this.RemoteRadioControl = new CalviriaRepeaterRemoteControlAdapter(caiNetworkId, server.StatusManager, server.RadioControl);
            this.IAudioOutputStreamFactory = new CalviriaRTPOutputStreamFactory(server.CallControl, server.VoiceConnection, config.ServerConfig.RepeaterNetworkInfo.SlotID);
			// Microphone audio is captured in the DirectSound input format and fed to the same
			// voice connection that the output stream factory uses.
			this.AudioInput = new RepeaterAudioInput(server.VoiceConnection, DirectSoundAudioInput.Format);
        }

		public static CalviriaRepeaterRadio CreateFromSettings(CalviriaRepeaterSettings settings)
		{
			// Translate the file settings into the objects required to create the server.
			var netSettings = settings.NetworkSettings;

            var serverConfig = new CalviriaRepeaterConfig(netSettings.RepeaterID, netSettings.GetSlotId());

			RepeaterNetworkInfo.Slot target;
			// Both switches below throw ArgumentException on an unknown value before any server is
			// built, so a bad slot or signal type never leaves a half-created radio.
			switch (netSettings.SlotTarget)
			{
				case FileRepeaterSlot.Slot1:
					target = RepeaterNetworkInfo.Slot.Slot1;
					break;
                case FileRepeaterSlot.Slot2:
					target = RepeaterNetworkInfo.Slot.Slot2;
					break;
				default:
					throw new ArgumentException("unhandled slot target " + netSettings.SlotTarget);
			}

			switch (settings.NetworkSettings.SignalType)
			{
				case RepeaterSignalType.Digital:
					serverConfig.RepeaterNetworkInfo.Encoding = RepeaterNetworkInfo.SignalEncoding.Digital;
					break;
				case RepeaterSignalType.Analog:
					serverConfig.RepeaterNetworkInfo.Encoding = RepeaterNetworkInfo.SignalEncoding.Analog;
					break;
				default:
					throw new ArgumentException("Unhandled signal type " + settings.NetworkSettings.SignalType);
			}

			serverConfig.RepeaterNetworkInfo.SlotTarget = target;

			serverConfig.DefaultCallId = settings.DefaultCallId;
			serverConfig.DefaultCallType = settings.DefaultCallType;
			// The setting is in minutes, so a value of 5 gives a registration interval of five
			// minutes.
			serverConfig.RadioRegistrationFrequency = TimeSpan.FromMinutes(settings.RadioRegistrationMin);
			serverConfig.RepeaterNetworkInfo.AnalogCallControlPort = netSettings.AnalogCallControlPort;
			serverConfig.RepeaterNetworkInfo.AnalogVoicePort = netSettings.AnalogVoicePort;

			CopySlotInfo(serverConfig.RepeaterNetworkInfo.DigitalSlot1, netSettings.DigitalSlot1);
			CopySlotInfo(serverConfig.RepeaterNetworkInfo.DigitalSlot2, netSettings.DigitalSlot2);
            serverConfig.RepeaterNetworkInfo.RepeaterCaiNetworkId = netSettings.RepeaterCaiNetworkId;

            // The GPS trigger distance is kept beside the server config because only the GPS
            // adapter uses it, not the server.
            var config = new CalviriaRepeaterTurboConfig(serverConfig, settings.GPSTriggerTravelDistanceMeters);

            return new CalviriaRepeaterRadio(config);
        }

		#region helper for CreateFromSettings(CalviriaRepeaterSettings settings)

		/// <summary>
		/// Writes the six port values from the file into the existing runtime slot object instead
		/// of replacing it, so the config keeps the same slot instances.
		/// </summary>
		private static void CopySlotInfo(RepeaterNetworkInfo.SlotConfig runtimeSlot, RepeaterSlotConfig fileSlot)
		{
			runtimeSlot.CallControl = fileSlot.CallControlPort;
			runtimeSlot.TMS = fileSlot.TMSPort;
			runtimeSlot.GPS = fileSlot.GPSPort;
			runtimeSlot.RRS = fileSlot.RRSPort;
			runtimeSlot.Telemetry = fileSlot.TelemetryPort;
			runtimeSlot.Voice = fileSlot.VoicePort;
		}

		#endregion

		#region IRadio Members

		/// <summary>
		/// The setters are private, so the properties keep the concrete types the constructor
		/// assigns; Dispose depends on that when it casts them back.
		/// </summary>
		public IRadioConnection Connection { get; private set; }
		public IRadioCall Call { get; private set; }
        public IRadioFunctions Functions { get; private set; }
        public IRadioTextMsg TextMsg { get; private set; }
        public IRadioGPS GPS { get; private set; }
        public IRadioRemoteControl RemoteRadioControl { get; private set; }
        public IAudioOutputStreamFactory IAudioOutputStreamFactory { get; private set; }
        public IAudioInput AudioInput { get; private set; }

		#endregion

		public void Dispose()
		{
			// Old connections are dropped before the server itself is disposed, and both happen
			// before the adapters are released.
			this.server.DisconnectOldConnections();
			this.server.Dispose();
			((CalviriaRepeaterRadioCallAdapter)this.Call).Dispose();
			((CalviriaRepeaterRadioFuncAdapter)this.Functions).Dispose();
			((CalviriaRepeaterGPSAdapter)this.GPS).Dispose();
			((CalviriaRepeaterTextMessageAdapter)this.TextMsg).Dispose();
			((CalviriaRepeaterRemoteControlAdapter)this.RemoteRadioControl).Dispose();
			((RepeaterAudioInput)this.AudioInput).Dispose();
		}
	}
}
