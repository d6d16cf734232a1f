/*
 * Outgoing auto-report toggle packet; both constructors forward to _AutoReportTogglePacket, one
 * without a status flag and one with it.
 */
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Report_ToggleStunPacket : _AutoReportTogglePacket
    {
        public Report_ToggleStunPacket() : base() { }
        public Report_ToggleStunPacket(bool status) : base(status) { }
    }
}
