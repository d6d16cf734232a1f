/*
 * Wraps another text-message implementation and presents the same interface. Sends go straight to
 * the wrapped object, including the tmsId it assigns. Each of its three receive events is
 * re-raised from this object with the same arguments, so subscribers attach to the proxy rather
 * than to the inner object.
 */
using System;
using mototrbo_lib.library;

namespace TurboVUi.Radio_Adapters.ProxyAdapter
{
    public class ProxyTextMessage : IRadioTextMsg
    {
        private readonly IRadioTextMsg radioText;

        public ProxyTextMessage(IRadioTextMsg radioText)
        {
            // A null inner object is rejected here; otherwise the event subscriptions below would
            // fail with a less clear NullReferenceException.
            if (radioText == null) throw new ArgumentNullException("radioText");

            this.radioText = radioText;
            
            this.radioText.OnReceivedGroupText += radioText_OnReceivedGroupText;
            this.radioText.OnReceivePrivateTextMessage += radioText_OnReceivePrivateTextMessage;
            this.radioText.OnReceiveTextMessageAck += radioText_OnReceiveTextMessageAck;
        }

        void radioText_OnReceiveTextMessageAck(bool success, RadioId id, ushort tmsId)
        {
            // Each handler checks for subscribers first, and with none attached the inner event is
            // simply dropped.
            if (OnReceiveTextMessageAck != null)
            {
                OnReceiveTextMessageAck(success, id, tmsId);
            }
        }

        void radioText_OnReceivePrivateTextMessage(RadioId srcRadio, string text)
        {
            if (OnReceivePrivateTextMessage != null)
            {
                OnReceivePrivateTextMessage(srcRadio, text);
            }
        }

        void radioText_OnReceivedGroupText(RadioId srcRadio, RadioId groupId, string text)
        {
            if (OnReceivedGroupText != null)
            {
                OnReceivedGroupText(srcRadio, groupId, text);
            }
        }


        public event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;

        public event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;

        public event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;

        public bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
        {
            return radioText.SendPrivateTextMessage(privateId, text, out tmsId);
        }

        public void SendGroupTextMessage(uint groupId, string text)
        {
            radioText.SendGroupTextMessage(groupId, text);
        }
    }
}
