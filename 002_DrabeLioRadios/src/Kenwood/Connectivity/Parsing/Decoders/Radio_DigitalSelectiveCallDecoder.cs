/*
 * Parses a digital selective-call notification into a Radio_DigitalSelectiveCallPacket by cutting
 * the payload into fixed fields. It is registered as the digital root command plus the
 * selective-call start code.
 */
using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Radio_DigitalSelectiveCallDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            list.AddRootCommand(CommandCode.DigitalCommand);
            list.Add(CommandCode.StartSelectiveCall_BOT, typeof(Radio_DigitalSelectiveCallPacket));
            return list;
        }

        /// <summary>
        /// Layout: byte 0 is the direction flag, byte 1 the target id type, bytes 2–6 the target
        /// id, byte 7 the source id type and bytes 8–12 the source id, 13 bytes in all.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            bool is_incomming = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(bool));
            DigitalIdType target_type = (DigitalIdType)KenwoodObjectDecoder.DecodeObject(data.Crop(1, 1), typeof(DigitalIdType));
            int target_id = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(2, 5), typeof(int));
            DigitalIdType source_type = (DigitalIdType)KenwoodObjectDecoder.DecodeObject(data.Crop(7, 1), typeof(DigitalIdType));
            int source_id = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(8, 5), typeof(int));

            // The constructor takes source before target, the reverse of the wire order, so
            // swapped arguments would mislabel the two parties without any error.
            return new Radio_DigitalSelectiveCallPacket(source_type, source_id, target_type, target_id, is_incomming);
        }
    }
}
