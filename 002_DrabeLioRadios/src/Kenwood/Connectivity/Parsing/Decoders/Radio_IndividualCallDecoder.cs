using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Radio_IndividualCallDecoder : KenwoodPacketDecoder
    {
        /// <summary>
        /// Gets the registered commands.
        /// </summary>
        /// <returns></returns>
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            // No root command here, so the bare start character reaches this decoder. The prefixed
            // digital form goes to Radio_DigitalSelectiveCallDecoder.
            list.Add(CommandCode.StartSelectiveCall_BOT, typeof(Radio_IndividualCallStartedPacket));
            list.Add(CommandCode.EndSelectiveCall_EOT, typeof(Radio_IndividualCallEndedPacket));
            return list;
        }

        /// <summary>
        /// Decodes the passed in command and data into a corrisponding Rx Packet.
        /// </summary>
        /// <param name="command">The command that was originally received.</param>
        /// <param name="packet_type">The packet type that will be decoded.</param>
        /// <param name="data">The data that was contained in the originally received command.</param>
        /// <returns>A Rx Packet for all commands to be encapsulated by.</returns>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // Layout: the first 3 bytes are the target id and the next 4 the source unit id, so
            // data needs at least 7 bytes.
            int target_id = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(0 + 0, 3 + 0), typeof(int));
            int source_UnitId = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(0 + 3, 4), typeof(int));

            // Both registered types are built by reflection with an (int, int) constructor in
            // target, source order. A mismatch fails only at runtime.
            return (KenwoodRxPacket)Activator.CreateInstance(packet_type, target_id, source_UnitId);
        }
    }
}
