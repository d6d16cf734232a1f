/*
 * Registers the packets that turn on status reports, under the transceiver status update command
 * followed by '1'. Each report kind gets a one-character sub-code: '0' all, 'A' function, 'E'
 * display, 'K' volume, 'R' RSSI, '[' keys. Encoding itself is inherited unchanged.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class StatusReportEnableEncoder : KenwoodPacketEncoder
    {
		protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
		{
			KenwoodPacketEncoder_PacketToCommandList commands = new KenwoodPacketEncoder_PacketToCommandList();
			commands.AddRootCommand(CommandCode.TranceiverStatusUpdate);
			commands.AddRootCommand('1');
			commands.Add(typeof(StatusReport_EnableAllPacket), '0');
			commands.Add(typeof(StatusReport_EnableFunctionPacket), 'A');
			commands.Add(typeof(StatusReport_EnableDisplayPacket), 'E');
			commands.Add(typeof(StatusReport_EnableVolumePacket), 'K');
			commands.Add(typeof(StatusReport_EnableRSSIPacket), 'R');
            commands.Add(typeof(StatusReport_EnableKeysPacket), '[');
			
			return commands;
		}
    }
}
