/*
 * Encodes a Channel_GoToPacket as the go-to zone/channel command. The zone id is encoded first and
 * the channel id second, each by KenwoodObjectEncoder with a width argument of 3. The two results
 * are concatenated in that order to form the packet data.
 */
using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
	public class GoToChannelCommandEncoder : KenwoodPacketEncoder
	{
		protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
		{
			KenwoodPacketEncoder_PacketToCommandList commands = new KenwoodPacketEncoder_PacketToCommandList();
			commands.Add(typeof(Channel_GoToPacket), CommandCode.GoToZoneChannel);
			
			return commands;
		}
		
		/// <summary>
		/// The cast throws InvalidCastException for any packet that is not a Channel_GoToPacket.
		/// Swapping the two AddRange calls would put the channel ahead of the zone in the output.
		/// </summary>
		protected override byte[] EncodePacketData(KenwoodTxPacket packet)
		{
			Channel_GoToPacket p = (Channel_GoToPacket)packet;
			
			List<byte> object_data = new List<byte>();
			byte[] zone_bytes =
				KenwoodObjectEncoder.EncodeObject(p.ZoneId, 3);
            byte[] channel_bytes =
				KenwoodObjectEncoder.EncodeObject(p.ChannelId, 3);
			
			object_data.AddRange(zone_bytes);
			object_data.AddRange(channel_bytes);
			
			return object_data.ToArray();
		}
	}
}
