/*
 * Callback passed the CalviriaMobileChannelManager whose channel configuration changed.
 */
namespace Calviria.Mobile
{
    public delegate void ChannelConfigurationChanged(CalviriaMobileChannelManager manager);
}
