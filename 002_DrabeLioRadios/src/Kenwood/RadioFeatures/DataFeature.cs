/*
 * Handles status, text and ESN (model info) traffic for a Kenwood radio in both analog and digital
 * modes. Packets arriving on either connection are dispatched by exact type to handlers. Each
 * handler builds a KenwoodRadioId from the sender and raises the base class's events. Outgoing
 * requests choose the digital or analog packet form from the channel feature's current mode and
 * send over the voice connection. A closed connection or an exception while sending becomes
 * ResponseCode.Fail. Dispose detaches the handler from both connections.
 */
using System;
using System.Linq;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Common.RadioFeatures;
using ValneTia.Logging;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using Data = DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Models;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
    public class DataFeature : DataEnabledRadioBase<KenwoodRadioId, Data.StatusMessage, Data.ESNData_Kenwood, ResponseCode>, IDisposable
    {
        /// <summary>
        /// Every outgoing packet goes over this connection. If it is null or closed, each send
        /// method returns Fail.
        /// </summary>
        KenwoodManagedConnection voiceConnection;
        /// <summary>
        /// Only listened to for incoming packets; nothing in this class sends on it.
        /// </summary>
        KenwoodManagedConnection dataConnection;
        /// <summary>
        /// Its IsCurrentlyDigital flag decides, on each send, whether the digital or the analog
        /// packet form is used.
        /// </summary>
        IChannelEnabledRadio channels;
        /// <summary>
        /// Supplies the analog and digital status codes that mark a radio going online or offline.
        /// </summary>
        RadioConfig config;

        public DataFeature(KenwoodManagedConnection voiceConnection, KenwoodManagedConnection dataConnection, IChannelEnabledRadio channels, RadioConfig config)
        {
            if (this.voiceConnection != null)
                throw new ArgumentNullException("voiceConnection");
            this.voiceConnection = voiceConnection;
            this.dataConnection = dataConnection;
            // Either connection may be null. The same handler is attached to each one present, so
            // packets from both end up in connection_DataReceived.
            if (this.voiceConnection != null)
                this.voiceConnection.DataReceived += new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
            if (this.dataConnection != null)
                this.dataConnection.DataReceived += new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
            this.channels = channels;
            this.config = config;
        }
        /// <summary>
        /// A new delegate removes the earlier subscription because delegates compare equal by
        /// target and method. Call this when the feature is no longer used so the connections stop
        /// referencing it.
        /// </summary>
        public void Dispose()
        {
            if (voiceConnection != null)
                voiceConnection.DataReceived -= new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
            if (dataConnection != null)
                dataConnection.DataReceived -= new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
        }

        /// <summary>
        /// Matching is by exact runtime type, so a subclass of a listed packet falls through, and
        /// unlisted types are ignored. The listed types are distinct, so at most one branch runs
        /// per packet.
        /// </summary>
        private void connection_DataReceived(object sender, KenwoodRxPacket packet)
        {
            if (packet.GetType() == typeof(Data_StatusMessagePacket))
            {
                ProcessAnalogStatusUpdate((Data_StatusMessagePacket)packet);
            }
            if (packet.GetType() == typeof(Data_DigitalStatusMessagePacket))
            {
                ProcessDigitalStatusUpdate((Data_DigitalStatusMessagePacket)packet);
            }
            if (packet.GetType() == typeof(Data_EsnDataResponsePacket))
            {
                ProcessEsnResponse((Data_EsnDataResponsePacket)packet);
            }
            if (packet.GetType() == typeof(Data_DigitalEsnResponse_KenwoodDataPacket))
            {
                ProcessDigitalEsnResponse((Data_DigitalEsnResponse_KenwoodDataPacket)packet);
            }
            if (packet.GetType() == typeof(Data_TextMessagePacket))
            {
                ProcessTextMessage((Data_TextMessagePacket)packet);
            }
            if (packet.GetType() == typeof(Data_DigitalTextMessagePacket))
            {
                ProcessDigitalTextMessage((Data_DigitalTextMessagePacket)packet);
            }
        }

        /// <summary>
        /// Analog senders are identified by fleet and unit. The message is flagged as a system code
        /// if its number equals the configured analog online or offline code, or if its type is
        /// neither UserDefined nor Default. For example, a UserDefined status whose code equals
        /// AnalogOnlineStatus is flagged and not logged. The event is raised whether or not it is
        /// flagged.
        /// </summary>
        private void ProcessAnalogStatusUpdate(Data_StatusMessagePacket packet)
        {
            KenwoodRadioId id = new KenwoodRadioId();
            id.AnalogFleetId = packet.SourceFleet;
            id.AnalogUnitId = packet.SourceId;
            int statusCode = packet.StatusId;
            StatusMessageType messageType = packet.StatusType;
            // Received messages are stamped in UTC at the moment they are processed here.
            Data.StatusMessage msg = new Data.StatusMessage(id, statusCode, messageType, DateTime.UtcNow);
            if (statusCode == config.AnalogOnlineStatus
                || statusCode == config.AnalogOfflineStatus)
                msg.IsSystemCode = true;
            if (messageType != StatusMessageType.UserDefined && messageType != StatusMessageType.Default)
                msg.IsSystemCode = true;
            if (messageType == StatusMessageType.Emergency
                    || messageType == StatusMessageType.Emergency_LoneWorker
                    || messageType == StatusMessageType.Emergency_ManDown
                    || messageType == StatusMessageType.Emergency_Motion
                    || messageType == StatusMessageType.Emergency_Stationary)
            {
                msg.IsSystemCode = true;
            }
            // Only user-level statuses go to the debug log; system codes are passed on without a
            // log line.
            if (!msg.IsSystemCode)
            {
                Logger.Debug(
                    "Radio " + id.AnalogFleetId + "-" + id.AnalogUnitId
                    + " is set to " + messageType.ToString()
                    + " Status #" + statusCode.ToString() + ".");
            }
            OnStatusMessageReceived(id, msg);
        }

        /// <summary>
        /// Digital senders are always recorded as a Unit ID. Any type other than
        /// DigitalUserDefined, or a code equal to the configured digital online or offline code,
        /// marks the message as a system code before the event is raised.
        /// </summary>
        private void ProcessDigitalStatusUpdate(Data_DigitalStatusMessagePacket packet)
        {
            KenwoodRadioId id = new KenwoodRadioId();
            id.DigitalUnitIdType = DigitalIdType.Unit;
            id.DigitalUnitId = packet.SourceId;
            int statusCode = packet.StatusId;
            StatusMessageType messageType = packet.StatusType;
            Data.StatusMessage msg = new Data.StatusMessage(id, statusCode, messageType, DateTime.UtcNow);
            if (statusCode == config.DigitalOnlineStatus
                || statusCode == config.DigitalOfflineStatus)
                msg.IsSystemCode = true;
            if (messageType != StatusMessageType.DigitalUserDefined)
                msg.IsSystemCode = true;
            if (messageType == StatusMessageType.DigitalEmergency
                    || messageType == StatusMessageType.DigitalEmergency_LoneWorker
                    || messageType == StatusMessageType.DigitalEmergency_ManDown
                    || messageType == StatusMessageType.DigitalEmergency_Motion
                    || messageType == StatusMessageType.DigitalEmergency_Stationary)
            {
                msg.IsSystemCode = true;
            }
            if (!msg.IsSystemCode)
            {
                Logger.Debug(
                    "Unit " + id.DigitalUnitId
                    + " is set to " + messageType.ToString()
                    + " Status #" + statusCode.ToString() + ".");
            }
            OnStatusMessageReceived(id, msg);
        }

        /// <summary>
        /// ESN replies are reported through OnModelInfoReceived under the sender's analog fleet and
        /// unit. The digital variant below does the same with a Unit ID.
        /// </summary>
        private void ProcessEsnResponse(Data_EsnDataResponsePacket packet)
        {
            Logger.Debug("ESN data has been received from Radio " + packet.SourceFleet.ToString() + "-" + packet.SourceId.ToString() + ".");

            KenwoodRadioId id = new KenwoodRadioId();
            id.AnalogFleetId = packet.SourceFleet;
            id.AnalogUnitId = packet.SourceId;

            OnModelInfoReceived(id, packet.ESN_Data);
        }
        private void ProcessDigitalEsnResponse(Data_DigitalEsnResponse_KenwoodDataPacket packet)
        {
            Logger.Debug("ESN data has been received from Unit " + packet.SourceId.ToString() + ".");

            KenwoodRadioId id = new KenwoodRadioId();
            id.DigitalUnitIdType = DigitalIdType.Unit;
            id.DigitalUnitId = packet.SourceId;

            OnModelInfoReceived(id, packet.ESN_Data);
        }
        /// <summary>
        /// Text from an analog sender is passed on unchanged with a fleet-and-unit ID; the digital
        /// variant below uses a Unit ID instead.
        /// </summary>
        private void ProcessTextMessage(Data_TextMessagePacket packet)
        {
            Logger.Debug("Text message received from Radio " + packet.SourceFleet.ToString() + "-" + packet.SourceId.ToString() + ".");
            KenwoodRadioId id = new KenwoodRadioId();
            id.AnalogFleetId = packet.SourceFleet;
            id.AnalogUnitId = packet.SourceId;

            OnTextMessageReceived(id, packet.Message);
        }
        private void ProcessDigitalTextMessage(Data_DigitalTextMessagePacket packet)
        {
            Logger.Debug("Text message received from Unit " + packet.SourceId.ToString() + ".");
            KenwoodRadioId id = new KenwoodRadioId();
            id.DigitalUnitIdType = DigitalIdType.Unit;
            id.DigitalUnitId = packet.SourceId;

            OnTextMessageReceived(id, packet.Message);
        }


        /// <summary>
        /// Returns Fail without building a packet when the voice connection is missing or closed.
        /// In digital mode the target's own ID type is sent, so a non-Unit target is accepted here,
        /// unlike in the two request methods below. In analog mode fleet and unit are used. The
        /// connection's reply code becomes the result; an exception is logged and leaves Fail.
        /// </summary>
        protected override ResponseCode DoSendStatusMessage(KenwoodRadioId targetId, Data.StatusMessage statusMessage)
        {
            if (this.voiceConnection == null || this.voiceConnection.IsOpen == false)
                return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                KenwoodTxPacketResponse response;
                if (channels.IsCurrentlyDigital)
                {
                    Logger.Debug("Sending Status # " + statusMessage.StatusCode + " to " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");
                    response = this.voiceConnection.Send(new Data_SendDigitalStatusMessagePacket(targetId.DigitalUnitIdType, targetId.DigitalUnitId, statusMessage.StatusCode));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Sending Status # " + statusMessage.StatusCode + " to " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
                    response = this.voiceConnection.Send(new Data_SendStatusMessagePacket(targetId.AnalogFleetId, targetId.AnalogUnitId, statusMessage.StatusCode));
                    result = response.Response;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("ERROR - " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Follows the same closed-connection and exception rules as DoSendStatusMessage, sending a
        /// request for the target's current status.
        /// </summary>
        protected override ResponseCode DoRequestStatusMessage(KenwoodRadioId targetId)
        {
            if (this.voiceConnection == null || this.voiceConnection.IsOpen == false)
                return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                KenwoodTxPacketResponse response;
                if (channels.IsCurrentlyDigital)
                {
                    // This ArgumentException is thrown inside the try, so callers never see it. It
                    // is logged and the method returns Fail.
                    if (targetId.DigitalUnitIdType != DigitalIdType.Unit)
                        throw new ArgumentException("Only digital Unit IDs can be sent status requests.");
                    Logger.Debug("Sending status update request to " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");
                    response = this.voiceConnection.Send(new Data_RequestDigitalStatusPacket(targetId.DigitalUnitId));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Sending status update request to " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
                    response = this.voiceConnection.Send(new Data_RequestStatusPacket(targetId.AnalogFleetId, targetId.AnalogUnitId));
                    result = response.Response;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("ERROR - " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends text in digital or analog form like the status methods. OnTextMessageAcknowleged
        /// then reports true only for ResponseCode.Success. A missing or closed connection returns
        /// early without raising it.
        /// </summary>
        protected override ResponseCode DoSendTextMessage(KenwoodRadioId targetId, string message)
        {
            if (this.voiceConnection == null || this.voiceConnection.IsOpen == false)
                return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                KenwoodTxPacketResponse response;
                if (channels.IsCurrentlyDigital)
                {
                    Logger.Debug("Sending text message to " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");
                    response = this.voiceConnection.Send(new Data_SendDigitalTextMessagePacket(targetId.DigitalUnitIdType, targetId.DigitalUnitId, message));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Sending text message to " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
                    response = this.voiceConnection.Send(new Data_SendTextMessagePacket(targetId.AnalogFleetId, targetId.AnalogUnitId, message));
                    result = response.Response;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("ERROR - " + ex.Message);
            }

            // Runs after both branches and after the catch, so a failed send or an exception still
            // produces a false acknowledgement.
            this.OnTextMessageAcknowleged(targetId, result == ResponseCode.Success);
            return result;
        }

        /// <summary>
        /// Only the send's response code is returned; the ESN data itself is not read here but
        /// comes through the incoming ESN handlers above.
        /// </summary>
        protected override ResponseCode DoRequestModelInfo(KenwoodRadioId targetId)
        {
            if (this.voiceConnection == null || this.voiceConnection.IsOpen == false)
                return ResponseCode.Fail;

            ResponseCode result = ResponseCode.Fail;
            try
            {
                KenwoodTxPacketResponse response;
                if (channels.IsCurrentlyDigital)
                {
                    // As with status requests, a non-Unit digital target ends in a logged
                    // exception and a Fail result.
                    if (targetId.DigitalUnitIdType != DigitalIdType.Unit)
                        throw new ArgumentException("Only digital Unit IDs can be sent ESN requests.");
                    Logger.Debug("Sending ESN request to " + targetId.DigitalUnitIdType.ToString() + " " + targetId.DigitalUnitId + ".");
                    // The digital request names the Kenwood ESN type, the same kind as the
                    // Data_DigitalEsnResponse_KenwoodDataPacket that the dispatcher handles.
                    response = this.voiceConnection.Send(new Data_RequestDigitalEsnDataPacket(targetId.DigitalUnitId, EsnTypeCode.Kenwood));
                    result = response.Response;
                }
                else
                {
                    Logger.Debug("Sending ESN request to " + targetId.AnalogFleetId + "-" + targetId.AnalogUnitId + ".");
                    response = this.voiceConnection.Send(new Data_RequestEsnDataPacket(targetId.AnalogFleetId, targetId.AnalogUnitId));
                    result = response.Response;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("ERROR - " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Only Success counts; every other response code is treated as failure.
        /// </summary>
        protected override bool DetermineIfResultIsSuccess(ResponseCode response)
        {
            return response == ResponseCode.Success;
        }


        /// <summary>
        /// Builds a message from a bare code with an empty radio ID and Unspecified type, stamped
        /// with local time rather than the UTC used for received messages.
        /// </summary>
        protected override Data.StatusMessage CreateStatusMessageFromCode(int statusCode)
        {
            return new Data.StatusMessage(new KenwoodRadioId(), statusCode, StatusMessageType.Unspecified, DateTime.Now);
        }
    }
}
