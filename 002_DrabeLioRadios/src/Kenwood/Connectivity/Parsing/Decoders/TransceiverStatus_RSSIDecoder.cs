/*
 * Decodes RSSI readings that arrive under the transceiver status update root command with an 'R'
 * subcommand.
 */
using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class TransceiverStatus_RSSIDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var list = new KenwoodPacketDecoder_CommandToPacketList();

            list.AddRootCommand(CommandCode.TranceiverStatusUpdate);

            list.Add('R', typeof(RSSIPacket));

            return list;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // Reads only the byte at index 2 of the data handed in. Shorter input throws, and the
            // base Decode catches that and returns null.
            return new RSSIPacket(data[2]);
        }
    }
}
