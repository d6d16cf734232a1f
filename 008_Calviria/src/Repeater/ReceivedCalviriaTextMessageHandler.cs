/*
 * Callback from the text message service carrying a received private text message's info.
 */
namespace Calviria.Repeater
{
    public delegate void ReceivedCalviriaTextMessageHandler(CalviriaRepeaterTextMessageService manager, CalviriaRepeaterTextMessageService.PrivateTextMessageInfo info);
}
