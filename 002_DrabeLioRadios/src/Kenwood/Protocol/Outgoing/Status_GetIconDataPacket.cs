/*
 * An info-request packet fixed to the IncludeFunctionInfo option; everything else comes from its
 * base packet.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Status_GetIconDataPacket : _Status_RequestInfoPacket
	{
		public Status_GetIconDataPacket()
			: base(TransceiverStatus_OptionCode.IncludeFunctionInfo)
		{
		}
	}
}
