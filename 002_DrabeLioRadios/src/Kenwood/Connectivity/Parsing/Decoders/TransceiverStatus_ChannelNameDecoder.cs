/*
 * Parses the channel-name status update, the transceiver status root plus 'D', into two names
 * packed into one fixed-width string.
 */
using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class TransceiverStatus_ChannelNameDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            list.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            list.Add('D', typeof(Channel_NamePacket));
            return list;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // The first 14 characters are the first name and the rest are the second, each
            // right-padded with spaces. Example: "NORTH OPS     DISPATCH      " gives "NORTH OPS"
            // and "DISPATCH". Text shorter than 14 characters makes Substring throw
            // ArgumentOutOfRangeException.
            string notmalized = (string)KenwoodObjectDecoder.DecodeObject(data, typeof(string));

            string channel2 = notmalized.Substring(14);
            string name2;
            name2 = channel2.TrimEnd(' ');
            string channel1 = notmalized.Substring(0, 14);
            string name1;
            name1 = channel1.TrimEnd(' ');

            return new Channel_NamePacket(name1, name2);
        }
    }
}
