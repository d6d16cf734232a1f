/*
 * Callback from the text message service carrying a received group text message's info.
 */
namespace Calviria.Repeater
{
    public delegate void ReceivedCalviriaGroupTextMessageHandler(CalviriaRepeaterTextMessageService manager, CalviriaRepeaterTextMessageService.GroupTextMessageInfo info);
}
