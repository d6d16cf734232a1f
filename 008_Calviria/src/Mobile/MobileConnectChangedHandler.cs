/*
 * Callback passed the mobile socket whose connection state changed.
 */
namespace Calviria.Mobile
{
    public delegate void MobileConnectChangedHandler(ICalviriaMobileSocket connection);
}
