/*
 * Callback reporting a group text send result and whether sending succeeded.
 */
namespace Calviria.Repeater
{
    public delegate void SendGroupMessageResultHandler(CalviriaRepeaterTextMessageService manager, CalviriaRepeaterTextMessageService.GroupTextSendResult info, bool sentSuccessfully);
}
