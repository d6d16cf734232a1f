/*
 * Connects Kenwood connections to the generic GPS base class. Analog and digital GPS reply packets
 * arriving on either connection are turned into GpsData and raised through OnGpsDataReceived.
 * Outgoing requests go on the voice connection only. Each request method checks the current
 * channel mode at send time to pick the digital or analog packet form. It returns
 * ResponseCode.Fail when the voice connection is missing or closed, or when sending throws.
 * Dispose detaches the handlers the constructor attached but does not close either connection.
 */
using System;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using ValneTia.Logging;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
	public class GpsFeature : GpsEnabledRadioBase<KenwoodRadioId, ResponseCode>, IDisposable
	{
		private KenwoodManagedConnection voiceConnection;
		private KenwoodManagedConnection dataConnection;

		private IChannelEnabledRadio channels;

		private RadioConfig config;

		/// <summary>
		/// Either connection may be null; a handler is attached only to the ones that exist, and
		/// the same handler serves both.
		/// </summary>
		public GpsFeature(KenwoodManagedConnection voiceConnection, KenwoodManagedConnection dataConnection, IChannelEnabledRadio channels, RadioConfig config)
		{
			this.voiceConnection = voiceConnection;
			this.dataConnection = dataConnection;

			// Setup events
			if(this.voiceConnection != null)
				this.voiceConnection.DataReceived += connection_DataReceived;
			if(this.dataConnection != null)
				this.dataConnection.DataReceived += connection_DataReceived;

			this.channels = channels;

			this.config = config;
		}

		/// <summary>
		/// Detaches exactly the handlers the constructor attached, so incoming packets stop
		/// reaching this instance.
		/// </summary>
		public void Dispose()
		{
			// Cleanup events
			if(voiceConnection != null)
				voiceConnection.DataReceived -= connection_DataReceived;
			if(dataConnection != null)
				dataConnection.DataReceived -= connection_DataReceived;
		}

		/// <summary>
		/// Matching is on the exact runtime type, so a subclass of either GPS packet is ignored;
		/// all other packet types fall through silently.
		/// </summary>
		private void connection_DataReceived(object sender, KenwoodRxPacket packet)
		{
			if(packet.GetType() == typeof(Gps_AnalogResponsePacket))
			{
				ProcessAnalogGpsUpdate((Gps_AnalogResponsePacket)packet);
			}
			if(packet.GetType() == typeof(Gps_DigitalResponsePacket))
			{
				ProcessDigitalGpsUpdate((Gps_DigitalResponsePacket)packet);
			}
		}

		private void ProcessAnalogGpsUpdate(Gps_AnalogResponsePacket packet)
		{
			// Analog sources are identified by fleet and unit only; the digital fields of the new
			// id keep their defaults.
			KenwoodRadioId sourceId = new KenwoodRadioId();
			sourceId.AnalogFleetId = packet.SourceFleet;
			sourceId.AnalogUnitId = packet.SourceId;

			this.OnGpsDataReceived(new GpsData(sourceId, packet.HasPosition, packet.Latitude, packet.Longitude, packet.SpeedInMph));
		}

		private void ProcessDigitalGpsUpdate(Gps_DigitalResponsePacket packet)
		{
			// Digital sources are identified by unit type and unit id only; the analog fields are
			// left at their defaults.
			KenwoodRadioId sourceId = new KenwoodRadioId();
			sourceId.DigitalUnitIdType = packet.SourceType;
			sourceId.DigitalUnitId = packet.SourceId;

			this.OnGpsDataReceived(new GpsData(sourceId, packet.HasPosition, packet.Latitude, packet.Longitude, packet.SpeedInMph));
		}

		protected override ResponseCode DoRequestGpsUpdate(KenwoodRadioId targetId)
		{
			// Requests need an open voice connection; the data connection is used only for
			// receiving and never for sending.
			if(voiceConnection == null || !voiceConnection.IsOpen)
				return ResponseCode.Fail;

			ResponseCode response = ResponseCode.Fail;
			try
			{
				KenwoodTxPacketResponse responsePacket;

				// The channel mode is read on every call, so switching between analog and digital
				// channels changes which packet form is sent. A null channels object throws here
				// inside the try and ends as Fail.
				if(channels.IsCurrentlyDigital)
				{
					// Can only poll online digital user
					Logger.Debug("Requesting GPS update from " + targetId.DigitalUnitIdType + " " + targetId.DigitalUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_DigitalPollRequestPacket(targetId.DigitalUnitIdType, targetId.DigitalUnitId));
					response = responsePacket.Response;
				}
				else
				{
					// Can only poll online analog user
					Logger.Debug("Requesting GPS update from " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_PollRequestPacket(targetId.AnalogFleetId, targetId.AnalogUnitId));
					response = responsePacket.Response;
				}
			}
			catch(Exception ex)
			{
				// The exception is logged at debug level and swallowed, so the caller sees only
				// the Fail value set above.
				Logger.Debug("ERROR - " + ex.Message);
			}

			return response;
		}

		protected override ResponseCode DoRequestAutoGpsUpdates(KenwoodRadioId targetId)
		{
			if(voiceConnection == null || !voiceConnection.IsOpen)
				return ResponseCode.Fail;

			ResponseCode response = ResponseCode.Fail;
			try
			{
				KenwoodTxPacketResponse responsePacket;

				if(channels.IsCurrentlyDigital)
				{
					// Can only poll online digital user
					Logger.Debug("Requesting auto GPS updates from " + targetId.DigitalUnitIdType + " " + targetId.DigitalUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_DigitalEnableAutoReportPacket(targetId.DigitalUnitIdType, targetId.DigitalUnitId));
					response = responsePacket.Response;
				}
				else
				{
					// Can only poll online analog user
					Logger.Debug("Requesting auto GPS updates from " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_EnableAutoReportPacket(targetId.AnalogFleetId, targetId.AnalogUnitId));
					response = responsePacket.Response;
				}
			}
			catch(Exception ex)
			{
				Logger.Debug("ERROR - " + ex.Message);
			}

			return response;
		}

		protected override ResponseCode DoCancelAutoGpsUpdates(KenwoodRadioId targetId)
		{
			if(voiceConnection == null || !voiceConnection.IsOpen)
				return ResponseCode.Fail;

			ResponseCode response = ResponseCode.Fail;
			try
			{
				KenwoodTxPacketResponse responsePacket;

				if(channels.IsCurrentlyDigital)
				{
					// Can only poll online digital user
					Logger.Debug("Cancelling auto GPS updates from " + targetId.DigitalUnitIdType + " " + targetId.DigitalUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_DigitalDisableAutoReportPacket(targetId.DigitalUnitIdType, targetId.DigitalUnitId));
					response = responsePacket.Response;
				}
				else
				{
					// Can only poll online analog user
					Logger.Debug("Cancelling auto GPS updates from " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_DisableAutoReportPacket(targetId.AnalogFleetId, targetId.AnalogUnitId));
					response = responsePacket.Response;
				}
			}
			catch(Exception ex)
			{
				Logger.Debug("ERROR - " + ex.Message);
			}

			return response;
		}

		/// <summary>
		/// The three interval values are passed unchanged into the packet; no range checking
		/// happens here.
		/// </summary>
		protected override ResponseCode DoSetAutoUpdateInterval(KenwoodRadioId targetId, int onlineInterval, int offlineInterval, int timeOffset)
		{
			if(voiceConnection == null || !voiceConnection.IsOpen)
				return ResponseCode.Fail;

			ResponseCode response = ResponseCode.Fail;
			try
			{
				KenwoodTxPacketResponse responsePacket;

				if(channels.IsCurrentlyDigital)
				{
					// Can only poll online digital user
					Logger.Debug("Changing the GPS update interval to " + onlineInterval.ToString() + "," + offlineInterval.ToString() + "," + timeOffset.ToString() + ", for" + targetId.DigitalUnitIdType + " " + targetId.DigitalUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_DigitalSetUpdateIntervalPacket(onlineInterval, offlineInterval, timeOffset, targetId.DigitalUnitIdType, targetId.DigitalUnitId));
					response = responsePacket.Response;
				}
				else
				{
					// Can only poll online analog user
					Logger.Debug("Changing the GPS update interval to " + onlineInterval.ToString() + "," + offlineInterval.ToString() + "," + timeOffset.ToString() + ", for" + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
					responsePacket = voiceConnection.Send(new Gps_SetUpdateIntervalPacket(onlineInterval, offlineInterval, timeOffset, targetId.AnalogFleetId, targetId.AnalogUnitId));
					response = responsePacket.Response;
				}
			}
			catch(Exception ex)
			{
				Logger.Debug("ERROR - " + ex.Message);
			}

			return response;
		}

		/// <summary>
		/// Only ResponseCode.Success counts as success; every other code, including the Fail
		/// returned by the guards and catch blocks, counts as failure.
		/// </summary>
		protected override bool DetermineIfResultIsSuccess(ResponseCode response)
		{
			return response == ResponseCode.Success;
		}
	}
}
