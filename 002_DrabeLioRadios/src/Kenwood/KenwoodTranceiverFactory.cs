/*
 * Opens a Kenwood serial connection for the generic factory and wraps it so it can be shared. The
 * port is either auto-detected, polling once a second until a radio answers, or taken directly
 * from the config. The connection is then opened and its protocol version is checked before the
 * KenwoodManagedConnection is returned. Failures are thrown so that the base class retry loop can
 * try again.
 */
using System;
using System.Collections.Generic;
using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Models.Config;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Logging;

namespace DrabeLio.Radios.Kenwood
{
	public class KenwoodTranceiverFactory : GenericTransceiverFactoryBase<KenwoodTransceiver, ESNData_Kenwood, ResponseCode, KenwoodManagedConnection, KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>
	{
		private System.Threading.AutoResetEvent connectFailedThrottle;

		protected override KenwoodManagedConnection CreateConnection(IConnectionConfig config)
		{
			// Only serial configs are handled; any other config returns null, which the base
			// voice-connection loop accepts as success rather than retrying.
			DrabeLio.Radios.Common.Models.Config.SerialConnectionConfig serialConfig = config as DrabeLio.Radios.Common.Models.Config.SerialConnectionConfig;
			if (serialConfig == null)
				return null;

			KenwoodComObject comObject = null;

			// Automatically detect the radio connection
			if(serialConfig.Port == "AUTO")
			{
				// A new event is created on each auto-detect call and nothing shown here signals
				// it, so the WaitOne(1000) below acts as a one-second pause between scans.
				connectFailedThrottle = new System.Threading.AutoResetEvent(false);

				Logger.Debug("-Detecting radio...");
				using(KenwoodAutoConnector connector = new KenwoodAutoConnector())
				{
					connector.ConnectionStatusMessageReceived += connector_ConnectionStatusMessageReceived;

					// Detection has no attempt limit; this call blocks until FindConnection
					// returns a port.
					while(comObject == null)
					{
						comObject = connector.FindConnection();
						if(comObject == null)
						{
							Logger.Debug("    No radio found.");
							connectFailedThrottle.WaitOne(1000);
						}
					}
					Logger.Debug("    Radio found!");

					// The status handler is detached before the using block disposes the
					// connector.
					connector.ConnectionStatusMessageReceived -= connector_ConnectionStatusMessageReceived;
				}
			}
			else // Connect assuming a specific port
			{
				Logger.Debug("-Radio is assigned to " + serialConfig.Port + ".");
				comObject = new KenwoodComObject(serialConfig.Baudrate, serialConfig.Stopbits);
				comObject.PortName = serialConfig.Port;
			}

			// Create a connection from the connected com object
			KenwoodConnection kConnection = new KenwoodConnection(comObject);

			// Open the connection
			kConnection.Open();
			// Throwing here sends control back to the base class retry loop, which logs the error
			// and waits one second before calling again.
			if(!kConnection.IsOpen)
				throw new Exception("There was an error connecting to the radio.");

			// Verify the protocol version
			try
			{
				using(KenwoodVersionVerifier verifier = new KenwoodVersionVerifier(comObject))
				{
					Logger.Debug("-Verifying Kenwood protocol version...");
					verifier.VerifyIsNewVersion();
					Logger.Debug("    ...Verified!");
				}
			}
			catch
			{
				// The connection is closed before the exception is rethrown, so a failed version
				// check does not leave it open going into the next retry.
				kConnection.Close();
				throw;
			}

			// Wrap the connection with a managed connection (more than one connection can send data as long as it's managed.)
			KenwoodManagedConnection kmConnection = new KenwoodManagedConnection(kConnection);

			return kmConnection;
		}

		private void connector_ConnectionStatusMessageReceived(string message)
		{
			Logger.Debug(message);
		}

		protected override KenwoodTransceiver CreateTransceiver(KenwoodManagedConnection voiceConnection, KenwoodManagedConnection dataConnection, List<Zone> zones, object radioConfig)
		{
			// The `as` cast passes null to the transceiver when radioConfig is not a RadioConfig.
			return new KenwoodTransceiver(voiceConnection, dataConnection, zones, radioConfig as RadioConfig);
		}
	}
}
