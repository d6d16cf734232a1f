/*
 * Receive-conditions auto-report toggle. The parameterless constructor leaves the status to
 * _AutoReportTogglePacket; the other passes the bool on.
 */
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Report_ToggleRxConditionsPacket : _AutoReportTogglePacket
	{
		public Report_ToggleRxConditionsPacket() : base()
		{
			
		}
		
		public Report_ToggleRxConditionsPacket(bool status) :
			base(status)
		{
			
		}
	}
}
