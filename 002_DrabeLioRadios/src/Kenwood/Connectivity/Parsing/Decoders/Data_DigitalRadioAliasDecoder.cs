/*
 * Parses a digital-mode alias notification into a Data_DigitalRadioAliasPacket. It is registered
 * as the 'V' sub-command under the digital root command. Decode slices the payload at fixed
 * offsets and lengths and passes each slice to KenwoodObjectDecoder for conversion.
 */
using System;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Data_DigitalRadioAliasDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            list.AddRootCommand(CommandCode.DigitalCommand);
            list.Add('V', typeof(Data_DigitalRadioAliasPacket));
            return list;
        }

        /// <summary>
        /// Layout: byte 0 is an id type, bytes 1–5 are an id, byte 6 is a second id type and bytes
        /// 7–11 are a second id. Everything from byte 12 on is the alias text.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            DigitalIdType idType1 = (DigitalIdType)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(DigitalIdType));

            int remoteId = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(1, 5), typeof(int));

            DigitalIdType idType2 = (DigitalIdType)KenwoodObjectDecoder.DecodeObject(data.Crop(6, 1), typeof(DigitalIdType));

            int localId = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(7, 5), typeof(int));

            string message = (string)KenwoodObjectDecoder.DecodeObject(data.Crop(12), typeof(string));
            // Removes the space padding at the end, so a padded alias such as "UNIT 7    " arrives
            // as "UNIT 7".
            message = message.TrimEnd(' ');

            KenwoodRxPacket packet = new Data_DigitalRadioAliasPacket(idType1, remoteId, message);

            return packet;
        }
    }
}
