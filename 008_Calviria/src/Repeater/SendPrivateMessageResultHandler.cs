/*
 * Callback reporting a private text send result and whether it was acknowledged.
 */
namespace Calviria.Repeater
{
    public delegate void SendPrivateMessageResultHandler(CalviriaRepeaterTextMessageService manager, CalviriaRepeaterTextMessageService.PrivateTextSendResult info, bool wasAcknowledged);
}
