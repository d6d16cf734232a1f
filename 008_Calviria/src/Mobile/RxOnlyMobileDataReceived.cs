/*
 * Callback receiving the receive-only mobile socket and the decoded payload object.
 */
namespace Calviria.Mobile
{
    public delegate void RxOnlyMobileDataReceived(IReceiveOnlyMobileSocket socket, object data);
}
