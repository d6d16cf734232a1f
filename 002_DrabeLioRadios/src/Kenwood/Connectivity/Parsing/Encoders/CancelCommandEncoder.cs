using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
	/// <summary>
	/// Cancels the current command. There is no data encoded for this command.
	/// </summary>
	public class CancelCommandEncoder : KenwoodPacketEncoder
	{
		protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
		{
			KenwoodPacketEncoder_PacketToCommandList commands = new KenwoodPacketEncoder_PacketToCommandList();
			commands.AddRootCommand(CommandCode.Cancel);
			commands.Add(typeof(Status_CancelCommandPacket), '0');
			commands.Add(typeof(Status_RebootRadioCommandPacket), 'R');
			return commands;
		}
	}
}
