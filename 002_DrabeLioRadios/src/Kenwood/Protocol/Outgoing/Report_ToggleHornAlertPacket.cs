/*
 * Horn alert auto-report toggle. With no argument the base sets the status; otherwise the given
 * bool is passed on.
 */
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Report_ToggleHornAlertPacket : _AutoReportTogglePacket
	{
		public Report_ToggleHornAlertPacket() : base()
		{
			
		}
		
		public Report_ToggleHornAlertPacket(bool status) :
			base(status)
		{
			
		}
	}
}
