/*
 * Callback passed the CalviriaMobileChannelManager that raised a channel change.
 */
namespace Calviria.Mobile
{
    public delegate void ChannelChangedHandler(CalviriaMobileChannelManager manager);
}
