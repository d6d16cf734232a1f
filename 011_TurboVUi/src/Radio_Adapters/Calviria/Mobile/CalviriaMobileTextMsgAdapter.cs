/*
 * Adapts a Calviria mobile text manager to the radio text-message interface. The constructor
 * subscribes to the manager's receive and acknowledgement events, and each handler turns the
 * sender's IP address into a private decimal radio ID before raising the adapter's own event.
 * Outgoing private and group texts go straight to the manager. Sequence IDs are cut to 16 bits for
 * callers. Dispose detaches the handlers and then disposes the manager, so the adapter owns the
 * manager it is given.
 */
using System.Net;
using Calviria.Mobile;
using System;
using Calviria;

namespace TurboVUi.Radio_Adapters.Calviria.Mobile
{
  public class CalviriaMobileTextMsgAdapter : IRadioTextMsg, IDisposable
  {
    public event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;
    public event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;
    public event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;

    readonly CalviriaMobileTextManager textManager;

    public CalviriaMobileTextMsgAdapter(CalviriaMobileTextManager textManager)
    {
      if (textManager == null) throw new ArgumentNullException("textManager");

      this.textManager = textManager;
      this.textManager.ReceivePrivateTextAck += textManager_ReceivePrivateTextAck;
      this.textManager.ReceivedPrivateText += textManager_ReceivedPrivateText;
      this.textManager.ReceivedGroupText += textManager_ReceivedGroupText;
    }

    void textManager_ReceivedGroupText(IPAddress from, uint groupId, string msg)
    {
      // Nothing is converted when no one is subscribed.
      if (OnReceivedGroupText != null)
      {
        uint fromId = CalviriaUtil.RadioIdFromIp(from);
        var fromRadio = new RadioId(fromId, RadioIdType.Private, RadioIdDisplayType.Dec);
        var group = new RadioId(groupId, RadioIdType.Group, RadioIdDisplayType.Dec);
        OnReceivedGroupText(fromRadio, group, msg);
      }
    }

    void textManager_ReceivedPrivateText(IPAddress from, string msg)
    {
      if (OnReceivePrivateTextMessage != null)
      {
        uint fromId = CalviriaUtil.RadioIdFromIp(from);
        var fromRadio = new RadioId(fromId, RadioIdType.Private, RadioIdDisplayType.Dec);
        OnReceivePrivateTextMessage(fromRadio, msg);
      }
    }

    void textManager_ReceivePrivateTextAck(bool ackTimedOut, IPAddress from, uint sequenceId)
    {
      if (OnReceiveTextMessageAck != null)
      {
        uint fromId = CalviriaUtil.RadioIdFromIp(from);
        var fromRadio = new RadioId(fromId, RadioIdType.Private, RadioIdDisplayType.Dec);
        // Keeps only the low 16 bits, e.g. 70000 becomes 4464, so sequence IDs 65536 apart report
        // the same value.
        ushort convertedTmsId = (ushort)(sequenceId % 65536u);
        // The manager reports a timeout flag, so it is inverted to give listeners a success flag.
        OnReceiveTextMessageAck(!ackTimedOut, fromRadio, convertedTmsId);
      }
    }


    public bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
    {
      uint fullTmsId = 0;
      bool success = textManager.SendPrivateTextAsync(privateId, text, out fullTmsId);
      // Uses the same 16-bit cut as acknowledgements, so the returned tmsId matches the one later
      // passed to OnReceiveTextMessageAck; on failure tmsId is 0.
      if (success) tmsId = (ushort)(fullTmsId % 65536u);
      else tmsId = 0;
      return success;
    }

    public void SendGroupTextMessage(uint groupId, string text)
    {
      textManager.SendGroupTextAsync(groupId, text);
    }

    public void Dispose()
    {
      textManager.ReceivePrivateTextAck -= textManager_ReceivePrivateTextAck;
      textManager.ReceivedPrivateText -= textManager_ReceivedPrivateText;
      textManager.ReceivedGroupText -= textManager_ReceivedGroupText;
      textManager.Dispose();
    }
  }
}
