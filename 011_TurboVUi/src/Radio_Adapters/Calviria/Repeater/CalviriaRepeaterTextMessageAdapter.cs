/*
 * Adapts a repeater text message service to IRadioTextMsg, converting between numeric radio IDs
 * and the IP-style addresses the service uses, via CalviriaUtil and the configured network id. The
 * constructor subscribes to the service's private text, group text and send result events.
 * Incoming private texts are forwarded only when addressed to this repeater's own address. Send
 * results become acknowledgements carrying a 16-bit id computed exactly as the tmsId returned by
 * SendPrivateTextMessage, so callers can match them. Dispose detaches all three handlers.
 */
using System;
using Calviria;
using Calviria.Repeater;
using TurboVUi_Client;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    public class CalviriaRepeaterTextMessageAdapter : IRadioTextMsg
    {
        private readonly CalviriaRepeaterTextMessageService textManager;
        private readonly byte caiNetworkId;
        private readonly uint repeaterId;
        public event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;

        public event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;

        public event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;

        /// <summary>
        /// Only the service is null-checked; caiNetworkId and repeaterId are kept to build
        /// addresses for sending and for filtering received private texts.
        /// </summary>
        public CalviriaRepeaterTextMessageAdapter(byte caiNetworkId, uint repeaterId, CalviriaRepeaterTextMessageService textManager)
        {
            if(textManager == null)throw new ArgumentNullException("textManager");

            this.textManager = textManager;
            this.caiNetworkId = caiNetworkId;
            this.repeaterId = repeaterId;

            this.textManager.PrivateTextReceived += textManager_PrivateTextReceived;
            this.textManager.GroupTextReceived += textManager_GroupTextReceived;
            this.textManager.SendPrivateTextResult += textManager_SendPrivateTextResult;
        }

        void textManager_SendPrivateTextResult(CalviriaRepeaterTextMessageService manager, CalviriaRepeaterTextMessageService.PrivateTextSendResult info, bool wasAcknowledged)
        {
            if(OnReceiveTextMessageAck != null)
            {
                var from = info.From;
                var to = info.To;
                // Same reduction as in SendPrivateTextMessage, giving ids from 0 to 65534, e.g.
                // sequence 70000 gives 70000 % 65535 = 4465, and 65535 gives 0.
                var id = (ushort) (info.SequenceNumber%ushort.MaxValue);
                // The ack names the destination radio, converted from its address back to a
                // numeric private id.
                var radioId = CalviriaUtil.RadioIdFromIp(info.To);
                var radio = new RadioId(radioId, RadioIdType.Private, RadioIdDisplayType.Dec);

                OnReceiveTextMessageAck(wasAcknowledged, radio, id);    
            }
        }

        void textManager_GroupTextReceived(CalviriaRepeaterTextMessageService manager, CalviriaRepeaterTextMessageService.GroupTextMessageInfo info)
        {
            if (OnReceivedGroupText != null)
            {
                // Only the sender arrives as an address and needs converting; the group id in
                // info.To is already numeric.
                var fromId = CalviriaUtil.RadioIdFromIp(info.From);

                var toGroup = new RadioId(info.To, RadioIdType.Group, RadioIdDisplayType.Dec);
                var fromRadio = new RadioId(fromId, RadioIdType.Private, RadioIdDisplayType.Dec);
                
                OnReceivedGroupText(fromRadio, toGroup, info.Message);
            }
        }

        void textManager_PrivateTextReceived(CalviriaRepeaterTextMessageService manager, CalviriaRepeaterTextMessageService.PrivateTextMessageInfo info)
        {
            if (OnReceivePrivateTextMessage != null)
            {
                var from = info.From;
                var to = info.To;

                // The repeater's own address is rebuilt from its id and network id for each
                // message; texts to any other address are dropped without notice.
                var repeaterIpAddress = CalviriaUtil.RadioIdToIp(repeaterId, caiNetworkId);
                
                if(repeaterIpAddress.Equals(to))
                {
                    var fromId = CalviriaUtil.RadioIdFromIp(from);

                    var fromRadio = new RadioId(fromId, RadioIdType.Private, RadioIdDisplayType.Dec);

                    OnReceivePrivateTextMessage(fromRadio, info.Message);   
                }
            }
        }

        /// <summary>
        /// Converts the private id to an address on the configured network; a null sequence number
        /// from the service means nothing was sent, so tmsId is 0 and false is returned.
        /// </summary>
        public bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
        {
            var radioId = CalviriaUtil.RadioIdToIp(privateId, caiNetworkId);

            var sequenceNumber = textManager.SendPrivateText(radioId, text);
            
            if(sequenceNumber == null)
            {
                tmsId = 0;
                return false;
            }

            tmsId = (ushort) (sequenceNumber.Value%ushort.MaxValue);

            return true;
        }

        /// <summary>
        /// The group id is passed through unconverted, and no id or result is returned, so group
        /// sends get no acknowledgement here.
        /// </summary>
        public void SendGroupTextMessage(uint groupId, string text)
        {
            textManager.SendGroupText(groupId, text);
        }

        /// <summary>
        /// Unsubscribes from all three service events so they are no longer forwarded after
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            textManager.PrivateTextReceived -= textManager_PrivateTextReceived;
            textManager.GroupTextReceived -= textManager_GroupTextReceived;
            textManager.SendPrivateTextResult -= textManager_SendPrivateTextResult;
        }
    }
}
