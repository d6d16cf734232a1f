/*
 * Marks an individual call starting. The source fleet and id pass unchanged to _AddressedRxPacket,
 * and the class adds no data.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
	public class Radio_IndividualCallStartedPacket : _AddressedRxPacket
	{
		public Radio_IndividualCallStartedPacket(int source_fleet, int source_id) :
			base(source_fleet, source_id)
		{
			
		}
	}
}
