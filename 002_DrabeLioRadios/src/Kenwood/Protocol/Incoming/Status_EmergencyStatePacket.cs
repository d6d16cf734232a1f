/*
 * Incoming packet carrying a single on/off state, passed unchanged to _StateChangePacket.
 */
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Status_EmergencyStatePacket : _StateChangePacket
    {
        public Status_EmergencyStatePacket(bool state) : base(state) { }
    }
}
