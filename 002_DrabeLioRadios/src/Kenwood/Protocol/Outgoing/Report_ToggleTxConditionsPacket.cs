/*
 * Outgoing toggle for transmit-condition auto reports; both constructors hand off entirely to
 * _AutoReportTogglePacket, one of them passing a status.
 */
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Report_ToggleTxConditionsPacket : _AutoReportTogglePacket
    {
        public Report_ToggleTxConditionsPacket() : base() { }
        public Report_ToggleTxConditionsPacket(bool status) : base(status) { }
    }
}
