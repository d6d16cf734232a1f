using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// This packet sets whether the squelch should be included in automatic reports (E) or not be included (D).
    /// </summary>
    public class Report_ToggleSquelchPacket : _AutoReportTogglePacket
    {
        /// <summary>
        /// Without an argument, the squelch report is enabled.
        /// </summary>
        public Report_ToggleSquelchPacket() : base()
        {
        }

        /// <summary>
        /// The false value is sent as 'D', which excludes squelch from the reports.
        /// </summary>
        public Report_ToggleSquelchPacket(bool status) : base(status)
        {
        }
    }
}
