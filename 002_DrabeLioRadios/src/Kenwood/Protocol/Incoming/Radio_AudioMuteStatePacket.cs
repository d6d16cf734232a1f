/*
 * Incoming audio-mute on/off notification; the flag is held by _StateChangePacket.
 */
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Radio_AudioMuteStatePacket : _StateChangePacket
    {
        public Radio_AudioMuteStatePacket(bool state) : base(state) { }
    }
}
