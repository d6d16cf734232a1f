/*
 * Callback passed the repeater channel manager after a channel update.
 */
namespace Calviria.Repeater
{
    public delegate void ChannelUpdate(CalviriaRepeaerChannelManager manager);
}
