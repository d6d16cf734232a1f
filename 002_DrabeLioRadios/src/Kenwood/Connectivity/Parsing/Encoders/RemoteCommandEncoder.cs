using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
	/// <summary>
	/// Encoder for remote commands. This encoder requires the FID, SID, and Type of message tp be encoded, and can optionally use the quiet, and time values.
	/// The type of message is an ASCII code value.
	/// </summary>
	public class RemoteCommandEncoder : KenwoodPacketEncoder
	{
		protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
		{
			KenwoodPacketEncoder_PacketToCommandList commands = new KenwoodPacketEncoder_PacketToCommandList();
			commands.AddRootCommand(CommandCode.RemoteFunction);
			commands.Add(typeof(Remote_MonitorRadioPacket), '0');
			return commands;
		}

		protected override byte[] EncodePacketData(KenwoodTxPacket packet)
		{
			Remote_MonitorRadioPacket p = (Remote_MonitorRadioPacket)packet;

			// A silent monitor uses type 'S', otherwise the registered '0'.
			char messageType = p.Silent ? 'S' : '0';

			List<byte> raw_data = new List<byte>();
			// Field order and widths are fixed: fleet in 3 digits, unit in 4, type in 1 char, time
			// in 3 digits.
			byte[] fid = KenwoodObjectEncoder.EncodeObject(p.FleetId, 3);
			byte[] sid = KenwoodObjectEncoder.EncodeObject(p.UnitId, 4);
			byte[] message_type = KenwoodObjectEncoder.EncodeObject(messageType);
			byte[] timeout = KenwoodObjectEncoder.EncodeObject(p.TimeInSeconds, 3);

			raw_data.AddRange(fid);
			raw_data.AddRange(sid);
			raw_data.AddRange(message_type);
			raw_data.AddRange(timeout);

			return raw_data.ToArray();
		}
	}
}
