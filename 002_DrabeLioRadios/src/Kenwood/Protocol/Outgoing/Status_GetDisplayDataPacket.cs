/*
 * Display data request with no fields of its own; all its content comes from
 * _Status_RequestInfoPacket.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Status_GetDisplayDataPacket : _Status_RequestInfoPacket
	{
		public Status_GetDisplayDataPacket(): base()
		{
			
		}
	}
}
