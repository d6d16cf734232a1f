/*
 * Text messaging that does nothing: private sends report failure with tmsId 0, group sends are
 * ignored, and this class raises none of its receive or acknowledgement events.
 */
namespace TurboVUi.Radio_Adapters.EmptyAdapter
{
    public class EmptyTextMsg : IRadioTextMsg
    {
        public event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;
        public event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;
        public event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;

        public bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
        {
            tmsId = 0;
            return false;
        }

        public void SendGroupTextMessage(uint groupId, string text)
        { }
    }
}
