/*
 * Maps the caller-ID command code to Radio_CallerIdPacket and decodes that packet's payload by
 * slicing fixed-width fields from the byte array and converting each one through
 * KenwoodObjectDecoder.
 */
using System;

using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Radio_CallerIdDecoder
        : KenwoodPacketDecoder
	{
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList commands = new KenwoodPacketDecoder_CommandToPacketList();
            commands.Add(DataTypes.CommandCode.CallerId, typeof(Protocol.Incoming.Radio_CallerIdPacket));

            return commands;
        }

		public override Protocol.KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
		{
            // The fields sit back to back: the flag at byte 0, then event (bytes 1–3), zone (4–7),
            // unit (8–10) and fleet (11–14), so data needs at least 15 bytes. The constructor
            // below takes them in a different order from this read order.
            bool emergency = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(bool));
            int event_number = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(1, 3), typeof(int));
            int zone_number = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(4,4), typeof(int));
            int unit_id = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(8, 3), typeof(int));
            int fleet_id = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(11, 4), typeof(int));


            Protocol.Incoming.Radio_CallerIdPacket call = new Protocol.Incoming.Radio_CallerIdPacket(event_number, zone_number, unit_id, fleet_id, emergency);

            return call;
        }
	}
}
