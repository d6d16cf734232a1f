/*
 * Turns a contact status message payload into a Data_StatusMessagePacket. GetRegisteredCommands
 * ties the command code to that packet type. Decode cuts the data into fleet, unit and status
 * fields and converts each to int with KenwoodObjectDecoder.
 */
using System;
using ValneTia.Common.ExtensionMethods;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
	public class Data_StatusMessageDecoder : KenwoodPacketDecoder
	{
		protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
		{
			KenwoodPacketDecoder_CommandToPacketList commands = new KenwoodPacketDecoder_CommandToPacketList();
			commands.Add(CommandCode.ContactStatusMessage, typeof(Data_StatusMessagePacket));
			
			return commands;
		}

		/// <summary>
		/// Each Crop is read as start and length, so the fields sit end to end: fleet at 0 (3
		/// bytes), unit at 3 (4 bytes), status at 7 (2 bytes). Changing one width shifts every
		/// later offset. The command and packet_type arguments are not read here.
		/// </summary>
		public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
		{
			int fleet_id = (int)KenwoodObjectDecoder.DecodeObject(
                    data.Crop(0, 3), typeof(int));
			int unit_id = (int)KenwoodObjectDecoder.DecodeObject(
				data.Crop(3, 4), typeof(int));
			int status_code = (int)KenwoodObjectDecoder.DecodeObject(
                data.Crop(7, 2), typeof(int));
			
			return new Data_StatusMessagePacket(fleet_id, unit_id, status_code);
		}
	}
}
