/*
 * Callback passed the receive-only mobile socket whose connection state changed.
 */
namespace Calviria.Mobile
{
    public delegate void RxOnlyMobileConnectChangedHandler(IReceiveOnlyMobileSocket connection);
}
