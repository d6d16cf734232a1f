/*
 * Encodes outbound digital selective call requests. It registers the request packet type under two
 * root command codes plus the start-call code. Packets derived from _TargetedDigitalTxPacket are
 * written as target type bytes followed by target id bytes, and any other packet gets the base
 * encoder's data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
	/// <summary>
	/// Encoder for outbound Digital Selective Calls.
	/// </summary>
	public class DigitalStartSelectiveCallEncoder : KenwoodPacketEncoder
	{
		protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
		{
			KenwoodPacketEncoder_PacketToCommandList commands = new KenwoodPacketEncoder_PacketToCommandList();
			commands.AddRootCommand(CommandCode.DigitalCommand);
			commands.AddRootCommand(CommandCode.StartSelectiveCall_BOT);
			commands.Add(typeof(Radio_RequestStartDigitalSelectiveCallPacket), CommandCode.StartCall);
			return commands;
		}

		protected override byte[] EncodePacketData(KenwoodTxPacket packet)
		{
			byte[] buffer = null;
			// IsAssignableFrom also matches subclasses of _TargetedDigitalTxPacket, so they take
			// the targeted path as well.
			if (typeof(_TargetedDigitalTxPacket).IsAssignableFrom(packet.GetType()))
			{
				buffer = EncodeTargetedPacket((_TargetedDigitalTxPacket)packet);
			}
			else
			{
				buffer = base.EncodePacketData(packet);
			}

			return buffer;
		}

		byte[] EncodeTargetedPacket(_TargetedDigitalTxPacket packet)
		{
			List<byte> buffer = new List<byte>();
			// Type bytes go first and id bytes second; the returned array keeps this order. The id
			// is encoded with the length argument 5.
			byte[] TargetType = KenwoodObjectEncoder.EncodeObject(packet.TargetType);
			byte[] TargetId = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);
			buffer.AddRange(TargetType);
			buffer.AddRange(TargetId);
			return buffer.ToArray();
		}
	}
}
