/*
 * Assembles a MOTOTRBO radio adapter from per-feature parts (connection, call, functions, remote
 * control, text messaging, GPS) and exposes them through IRadio. The static constructor
 * initializes the shared Mototrbo_Controller once per process, before any instance exists. Each
 * instance then sets the controller's watchdog, builds its parts from MototrboSettings and
 * subscribes to the controller's radio-connect event. Audio input is a DirectSound recorder.
 * Dispose closes the shared controller and disposes the text, remote-control and GPS parts.
 */
using mototrbo_lib;
using mototrbo_lib.XCMP;
using System;
using PriroDex;
using MototrboProtocols;
using System.Net;
using Shared;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
	public class MotoTrboRadio : IRadio, IDisposable
	{
		private MotoTrboConnection connection = null;
		private MotoTrboCall call = null;
		private MotoTrboFunctions functions = null;
		private MotoTrboRemoteControl remoteControl = null;
		private MotoTrboTextMsg tms = null;
		private MotoTrboGPSAdapter gpsAdapter = null;

		/// <summary>
		/// Counts constructed instances across the process; IsFirstLoad is true only while exactly
		/// one has been built.
		/// </summary>
		private static int initCount = 0;

		static MotoTrboRadio()
		{
			//Static initializer for Mototrbo library
			Mototrbo_Controller.Init();
		}

		public MotoTrboRadio(Watchdog watchdog, MototrboSettings settings)
		{
			// The watchdog is stored on the static controller, so the most recently constructed
			// instance's watchdog is the one in effect.
			Mototrbo_Controller.Watchdog = watchdog;
			initCount++;
			connection = new MotoTrboConnection(this, settings.ConnectionSettings);
			call = new MotoTrboCall(this);
			functions = new MotoTrboFunctions(this, settings.Zones);
			remoteControl = new MotoTrboRemoteControl(this, settings.ARSSettings);
			Mototrbo_Controller.OnRadioConnect += Mototrbo_Controller_OnRadioConnect;

			tms = new MotoTrboTextMsg(settings.TMSSettings);

			gpsAdapter = new MotoTrboGPSAdapter();
			AudioInput = DirectSoundAudioInput.CreateRecorder();
		}

		void Mototrbo_Controller_OnRadioConnect()
		{
			if (Mototrbo_Controller.IsRadioConnected())
			{
				// Reads the radio's IP through the controller's XNL_Layer.
				string radioIP = ((XNL_Layer)Mototrbo_Controller.mototrbo).RadioIP;
				if (radioIP != null)
				{
					// A malformed address or failed interface lookup is caught so the connect
					// handler never throws.
					try
					{
						IPAddress ip = IPAddress.Parse(radioIP);
						IPAddress localIP = MototrboNetworkConfig.GetLocalInterfaceFromRadioIp(ip);
					}
					catch
					{ }
				}
			}
		}

		private void mototrbo_OnRadioDisconnect()
		{
		}

		public bool IsFirstLoad()
		{
			return initCount == 1;
		}

		#region IRadio Members

		public IRadioConnection Connection
		{
			get
			{
				return connection;
			}
		}

		public IRadioCall Call
		{
			get
			{
				return call;
			}
		}

		public IRadioFunctions Functions
		{
			get
			{
				return functions;
			}
		}

		public IRadioRemoteControl RemoteRadioControl
		{
			get
			{
				return remoteControl;
			}
		}

		public IRadioTextMsg TextMsg
		{
			get
			{
				return tms;
			}
		}

		public IRadioGPS GPS
		{
			get
			{
				return gpsAdapter;
			}
		}

		public void Dispose()
		{
			Mototrbo_Controller.Close();
			tms.Dispose();
			remoteControl.Dispose();
			gpsAdapter.Dispose();
		}

		#endregion

		#region Custom Methods

		public MototrboModel MototrboModel
		{
			get
			{
				var model = ((XNL_Layer)Mototrbo_Controller.mototrbo).DeviceDescriptor.DeviceDisplay;
				// Only XPR5000 is told apart; every other device display, XPR4000 included, maps
				// to XPR4000.
				if (model == XCMP_DEVICE_DISPLAY.XPR4000)
					return MototrboModel.XPR4000;
				else if (model == XCMP_DEVICE_DISPLAY.XPR5000)
					return MototrboModel.XPR5000;

				return MototrboModel.XPR4000;
			}
		}

		#endregion

		#region IRadio Members


		public IAudioOutputStreamFactory IAudioOutputStreamFactory
		{
			// Builds a new factory on every read, using the current global sample rate and bit
			// depth.
			get { return new DirectSoundAudioOutputStreamFactory(Shared.GlobalAudioSettings.AudioSettings.SamplesPerSecond, (ushort)Shared.GlobalAudioSettings.AudioSettings.BitsPerSample); }
		}

		public IAudioInput AudioInput { get; private set; }

		#endregion
	}
}
