/*
 * Audio auto-report toggle. Both constructors pass through to _AutoReportTogglePacket; the
 * parameterless one leaves the status to the base.
 */
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Report_ToggleAudioPacket : _AutoReportTogglePacket
	{
		public Report_ToggleAudioPacket() : base()
		{
			
		}
		
		public Report_ToggleAudioPacket(bool status) :
			base(status)
		{
			
		}
	}
}
