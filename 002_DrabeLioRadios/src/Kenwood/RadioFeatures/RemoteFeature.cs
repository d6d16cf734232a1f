/*
 * Implements Kenwood remote commands by building a protocol packet for the target, sending it over
 * the voice connection and returning the response code from the reply. Each command returns Fail
 * straight away if the voice connection is missing or closed. Otherwise it picks a digital or
 * analog packet according to channels.IsCurrentlyDigital. Digital targets are addressed by
 * DigitalUnitId, analog ones by fleet and unit ID. Exceptions raised inside the try blocks,
 * including the argument checks, are logged at debug level and turned into Fail, so callers get a
 * failure code instead of an exception.
 */
using System;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using ValneTia.Logging;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
    public class RemoteFeature : RemoteEnabledRadioBase<KenwoodRadioId, ResponseCode>, IDisposable
    {
        /// <summary>
        /// Every remote command packet goes over this connection; when it is null or closed, each
        /// command returns Fail without sending.
        /// </summary>
        private KenwoodManagedConnection voiceConnection;
        private KenwoodManagedConnection dataConnection;
        /// <summary>
        /// Queried on each call, so the digital or analog choice follows the channel selected at
        /// that moment rather than one fixed at construction.
        /// </summary>
        private IChannelEnabledRadio channels;
        /// <summary>
        /// Supplies the digital status code that DoAlert sends as the horn alert.
        /// </summary>
        private RadioConfig config;

        public RemoteFeature(KenwoodManagedConnection voiceConnection, KenwoodManagedConnection dataConnection, IChannelEnabledRadio channels, RadioConfig config)
        {
            this.voiceConnection = voiceConnection;
            this.dataConnection = dataConnection;
            this.channels = channels;
            // References are stored as given with no null checks, so a null channels or config
            // shows up later as Fail from the commands that use it.
            this.config = config;
        }

        public void Dispose()
        {

        }

        protected override ResponseCode DoMonitor(KenwoodRadioId targetId, bool silent, int timeoutInSeconds)
        {
            // This check sits outside the try, so a closed connection returns Fail without logging
            // anything.
            if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

            // Starts as Fail so that any exception below leaves the method returning Fail.
            ResponseCode result = ResponseCode.Fail;
            try
            {
                var response = null as KenwoodTxPacketResponse;

                if (channels.IsCurrentlyDigital)
                {
                    Logger.Debug("Attempting to start monitoring " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");

                    // ID types other than Unit are rejected; the throw is caught below and the
                    // method returns Fail.
                    if (targetId.DigitalUnitIdType != DigitalIdType.Unit) throw new ArgumentException("Only digital Unit IDs can be remotely monitored.");

                    // The silent flag and the timeout go to the radio unchanged; the base Monitor
                    // has already ensured the timeout is at least 1.
                    response = voiceConnection.Send(new Remote_DigitalMonitorRadioPacket(targetId.DigitalUnitId, silent, timeoutInSeconds));
                    // The result is read from the reply; if Send returned null, this line would
                    // throw and the method would return Fail.
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Attempting to start monitoring " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");

                    response = voiceConnection.Send(new Remote_MonitorRadioPacket(targetId.AnalogFleetId, targetId.AnalogUnitId, silent, timeoutInSeconds));
                    result = response.Response;
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged, at debug level; the exception type and stack trace
                // are not recorded.
                Logger.Debug("Error with DoMonitor: " + ex.Message);
            }

            return result;
        }

        protected override ResponseCode DoStun(KenwoodRadioId targetId, bool txOnly)
        {
            if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                var response = null as KenwoodTxPacketResponse;

                if (channels.IsCurrentlyDigital)
                {
                    Logger.Debug("Attempting to stun " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");

                    if (targetId.DigitalUnitIdType != DigitalIdType.Unit) throw new ArgumentException("Only digital Unit IDs can be remotely stunned.");
                    // No digital packet here supports a transmit-only stun, so a digital txOnly
                    // request ends as Fail rather than sending a full stun.
                    if (txOnly) throw new ArgumentException("Stunning with TxOnly isn't supported on digital channels.");

                    response = voiceConnection.Send(new Remote_DigitalStunRadioPacket(targetId.DigitalUnitId));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Attempting to stun " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");

                    response = null;
                    // Analog stun is sent as a status message whose number selects the kind of
                    // stun: txOnly chooses 90, otherwise 91.
                    if (txOnly) response = voiceConnection.Send(new Data_SendStatusMessagePacket(targetId.AnalogFleetId, targetId.AnalogUnitId, 90)); //Stun (Tx) [TL]
                    else response = voiceConnection.Send(new Data_SendStatusMessagePacket(targetId.AnalogFleetId, targetId.AnalogUnitId, 91)); //Stun (TxRx) [TS]

                    result = response.Response;
                }

            }
            catch (Exception ex)
            {
                Logger.Debug("Error with DoStun: " + ex.Message);
            }

            return result;
        }

        protected override ResponseCode DoRevive(KenwoodRadioId targetId)
        {
            if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                var response = null as KenwoodTxPacketResponse;

                if (channels.IsCurrentlyDigital)
                {
                    Logger.Debug("Attempting to revive " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");

                    if (targetId.DigitalUnitIdType != DigitalIdType.Unit) throw new ArgumentException("Only digital Unit IDs can be remotely revived.");

                    response = voiceConnection.Send(new Remote_DigitalReviveRadioPacket(targetId.DigitalUnitId));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Attempting to revive " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");

                    // Analog revive uses the same status-message packet as analog stun, with the
                    // number 92.
                    response = voiceConnection.Send(new Data_SendStatusMessagePacket(targetId.AnalogFleetId, targetId.AnalogUnitId, 92)); //Revive [LI]
                    result = response.Response;
                }

            }
            catch (Exception ex)
            {
                Logger.Debug("Error with DoRevive: " + ex.Message);
            }

            return result;
        }

        protected override ResponseCode DoAlert(KenwoodRadioId targetId)
        {
            if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                var response = null as KenwoodTxPacketResponse;

                if (channels.IsCurrentlyDigital)
                {
                    Logger.Debug("Attempting to alert " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");

                    // Unlike the other digital commands, alert does not check the ID type, so any
                    // DigitalUnitIdType is passed on together with the configured status code.
                    response = voiceConnection.Send(new Data_SendDigitalStatusMessagePacket(targetId.DigitalUnitIdType, targetId.DigitalUnitId, config.DigitalHornAlertStatus));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Attempting to alert " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");

                    response = voiceConnection.Send(new Data_SendStatusMessagePacket(targetId.AnalogFleetId, targetId.AnalogUnitId, 89)); //Horn Alert [HA]
                    result = response.Response;
                }

            }
            catch (Exception ex)
            {
                Logger.Debug("Error with DoAlert: " + ex.Message);
            }

            return result;
        }

        protected override ResponseCode DoGetRemoteRadioStatus(KenwoodRadioId targetId)
        {
            if (voiceConnection == null || !voiceConnection.IsOpen) return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                var response = null as KenwoodTxPacketResponse;

                if (channels.IsCurrentlyDigital)
                {
                    Logger.Debug("Attempting to get the status of " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");

                    // Only DigitalUnitId is sent; the ID type appears in the log line but not in
                    // the request.
                    response = voiceConnection.Send(new Data_RequestDigitalStatusPacket(targetId.DigitalUnitId));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Attempting to get the status of " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");

                    response = voiceConnection.Send(new Data_RequestStatusPacket(targetId.AnalogFleetId, targetId.AnalogUnitId));
                    result = response.Response;
                }

            }
            catch (Exception ex)
            {
                Logger.Debug("Error with GetRemoteRadioStatus: " + ex.Message);
            }

            return result;
        }

        protected override bool DetermineIfResultIsSuccess(ResponseCode response)
        {
            // Only Success counts; every other ResponseCode, including the Fail returned for local
            // errors, becomes false through the untyped interface.
            return response == ResponseCode.Success;
        }
    }
}
