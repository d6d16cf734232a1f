/*
 * Decodes key-condition reports that arrive as transceiver status updates with sub-code '['.
 * GetRegisteredCommands ties that pair to Keys_ConditionPacket. Decode reads the key and its state
 * from the payload and builds the packet from them.
 */
using System;
using ValneTia.Common.ExtensionMethods;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
	public class TransceiverStatus_KeyConditionDecoder : KenwoodPacketDecoder
	{
		protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
		{
			KenwoodPacketDecoder_CommandToPacketList commands = new KenwoodPacketDecoder_CommandToPacketList();
			commands.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            commands.Add('[', typeof(Keys_ConditionPacket));
			
			return commands;
		}
		
		/// <summary>
		/// Byte 0 becomes a KeyCode and byte 1 a ResponseCode, one byte each. Bytes after the
		/// second are never read.
		/// </summary>
		public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
		{
			KeyCode key = (KeyCode)KenwoodObjectDecoder.DecodeObject(
                  data.Crop(0, 1), typeof(KeyCode));
			ResponseCode state = (ResponseCode)KenwoodObjectDecoder.DecodeObject(
				 data.Crop(1, 1), typeof(ResponseCode));
			 
			return new Keys_ConditionPacket(key, state);
		}
	}
}
