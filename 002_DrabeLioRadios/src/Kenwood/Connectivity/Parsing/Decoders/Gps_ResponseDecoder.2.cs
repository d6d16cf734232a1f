/*
 * Maps GPS replies that arrive under the send-data-message-request root command to packet types.
 * Sub-code '1' selects Gps_ReceiveKenwoodMappingPacket and '4' selects
 * Gps_ReceiveNonMappingPacket. Decode is not overridden, so the inherited KenwoodPacketDecoder
 * logic builds the packets.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
	public class Gps_ResponseDecoder : KenwoodPacketDecoder
	{
		protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
		{
			KenwoodPacketDecoder_CommandToPacketList commands = new KenwoodPacketDecoder_CommandToPacketList();
			commands.AddRootCommand(CommandCode.SendDataMessageRequest);
			commands.Add('1', typeof(Gps_ReceiveKenwoodMappingPacket));
			commands.Add('4', typeof(Gps_ReceiveNonMappingPacket));
			
			return commands;
		}
	}
}
