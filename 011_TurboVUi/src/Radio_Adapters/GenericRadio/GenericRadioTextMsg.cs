/*
 * Bridges text messaging between the application and a generic transceiver that may carry data.
 * The constructor subscribes to connection changes only when the transceiver is data-capable, and
 * each connect re-attaches the text, status and acknowledgement handlers. Incoming texts and
 * non-system status codes are converted to application radio ids and surfaced through
 * OnReceivePrivateTextMessage. Private sends take a sequence number under a lock, transmit on a
 * background delegate and report the outcome through OnReceiveTextMessageAck. Group sends transmit
 * on the caller's thread and report nothing back.
 */
using System;
using CustomSerializer;
using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.RadioFeatures;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
    public class GenericRadioTextMsg : IRadioTextMsg
    {
        public event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;
        public event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;
        public event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;
        private IRadio parent;
        private IGenericTransceiver transceiver;
        private IDataEnabledRadio transceiverData;
        private IGenericRadioIdConverter idConverter;

        /// <summary>
        /// Guards textSentId so that concurrent private sends each get a distinct number. Being a
        /// ushort, the counter wraps from 65535 back to 0.
        /// </summary>
        private object textSentIdLock = new object();
        private ushort textSentId = 0;

        public GenericRadioTextMsg(IRadio parent, IGenericTransceiver transceiver, IGenericRadioIdConverter idConverter)
        {
            this.parent = parent;
            this.transceiver = transceiver;
            this.transceiverData = transceiver as IDataEnabledRadio;
            this.idConverter = idConverter;

            if (this.transceiverData != null)
            {
                this.transceiver.TransceiverConnected += new TransceiverConnectionChangeHandler(transceiver_TransceiverConnected);
                // Covers a transceiver that is already connected at construction, so the handlers
                // are attached without waiting for the next connection event.
                if (this.transceiver.IsConnected)
                    transceiver_TransceiverConnected();
            }
        }

        public void Dispose()
        {
            if (this.transceiverData != null)
            {
                transceiverData.GenericTextMessageReceived -= new GenericTextMessageReceivedHandler(transceiverData_GenericTextMessageReceived);
                transceiverData.GenericStatusMessageReceived -= new GenericStatusMessageReceivedHandler(transceiverData_GenericStatusMessageReceived);
                transceiverData.TextMessageAcknowledged -= new TextMessageAcknowledgedHandler(transceiverData_TextMessageAcknowledged);
            }

            if (transceiver != null)
            {
                transceiver.TransceiverConnected -= new TransceiverConnectionChangeHandler(transceiver_TransceiverConnected);
            }
        }

        private void transceiver_TransceiverConnected()
        {
            // Removing before adding keeps each handler attached at most once when connection
            // events repeat. Removing a handler that is not attached has no effect.
            transceiverData.GenericTextMessageReceived -= transceiverData_GenericTextMessageReceived;
            transceiverData.GenericTextMessageReceived += transceiverData_GenericTextMessageReceived;
            transceiverData.GenericStatusMessageReceived -= transceiverData_GenericStatusMessageReceived;
            transceiverData.GenericStatusMessageReceived += transceiverData_GenericStatusMessageReceived;
            transceiverData.TextMessageAcknowledged -= transceiverData_TextMessageAcknowledged;
            transceiverData.TextMessageAcknowledged += new TextMessageAcknowledgedHandler(transceiverData_TextMessageAcknowledged);
        }

        private void transceiverData_GenericTextMessageReceived(object sender, IGenericRadioId sourceId, string message)
        {
            IChannelEnabledRadio radioChannels = this.transceiver as IChannelEnabledRadio;
            // The conversion depends on whether the current channel is digital, so the same source
            // id can map to different radio ids in different channel modes.
            RadioId id = idConverter.ConvertToRadioId(sourceId, radioChannels.IsCurrentlyDigital);

            if (OnReceivePrivateTextMessage != null)
                OnReceivePrivateTextMessage(id, message);
        }

        private void transceiverData_GenericStatusMessageReceived(object sender, IGenericRadioId sourceId, int statusCode, bool isSystemCode)
        {
            IChannelEnabledRadio radioChannels = this.transceiver as IChannelEnabledRadio;
            RadioId id = idConverter.ConvertToRadioId(sourceId, radioChannels.IsCurrentlyDigital);

            // System status codes are dropped. Any other code becomes a private message; for
            // example, status 5 yields "Changed Status to #5".
            if (!isSystemCode && OnReceivePrivateTextMessage != null)
                OnReceivePrivateTextMessage(id, "Changed Status to #" + statusCode);
        }

        private void transceiverData_TextMessageAcknowledged(object sender, IGenericRadioId sourceId, bool success)
        {
            // Transceiver acknowledgements are only logged here. The application's ack event is
            // raised from SendPrivateTextMessage instead.
            Console.WriteLine("*** text ACK");
        }

        public bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
        {
            lock (textSentIdLock)
            {
                // Post-increment hands out the current value: the first call gets 0 and leaves the
                // field at 1.
                tmsId = textSentId++;
            }

            IChannelEnabledRadio channels = this.transceiver as IChannelEnabledRadio;

            IGenericRadioId id = idConverter.ConvertToGenericRadioId(privateId, RadioIdType.Private, channels.IsCurrentlyDigital);
            // A lambda cannot capture an out parameter, so the value is copied for the background
            // action.
            ushort tmsIdCopy = tmsId;

            Action action = () =>
            {
                bool success = transceiverData.SendTextMessage(id, text);
                // Converts the id back for the event, reading the digital flag again when the send
                // completes.
                RadioId id2 = idConverter.ConvertToRadioId(id, channels.IsCurrentlyDigital);
                if (OnReceiveTextMessageAck != null)
                    OnReceiveTextMessageAck(success, id2, tmsIdCopy);
            };

            // Runs the send asynchronously, so true only means it was started. The real result
            // arrives later through OnReceiveTextMessageAck, carrying the same tmsId.
            action.BeginInvoke(null, null);
            return true;
        }

        public void SendGroupTextMessage(uint groupId, string text)
        {
            IChannelEnabledRadio channels = this.transceiver as IChannelEnabledRadio;
            IGenericRadioId id = idConverter.ConvertToGenericRadioId(groupId, RadioIdType.Group, channels.IsCurrentlyDigital);
            // The send result is not used, and group sends raise no acknowledgement event.
            transceiverData.SendTextMessage(id, text);
        }
    }
}
