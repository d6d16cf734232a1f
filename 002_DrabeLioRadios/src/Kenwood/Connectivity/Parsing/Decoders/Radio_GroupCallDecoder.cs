/*
 * Parses a group-call notification into a Radio_GroupCallPacket from a fixed 15-byte layout: a
 * direction flag followed by a target fleet/radio pair and a source fleet/radio pair.
 */
using System;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Radio_GroupCallDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            list.Add(CommandCode.GroupCall, typeof(Radio_GroupCallPacket));
            return list;
        }

        /// <summary>
        /// Offsets: byte 0 is the flag, the target fleet is bytes 1–3, the target radio 4–7, the
        /// source fleet 8–10 and the source radio 11–14. Each fleet field is 3 bytes and each radio
        /// field 4. Unlike the selective-call packet, the constructor takes target before source,
        /// as on the wire.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            bool is_incomming = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(bool));

            int targetFleet = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(1, 3), typeof(int));
            int targetRadio = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(4, 4), typeof(int));

            int sourceFleet = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(8, 3), typeof(int));
            int sourceRadio = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(11, 4), typeof(int));

            return new Radio_GroupCallPacket(targetFleet, targetRadio, sourceFleet, sourceRadio, is_incomming);
        }
    }
}
