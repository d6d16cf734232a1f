/*
 * Turns short and long text-message notifications into packets, and reads a long message of one
 * particular shape as an ESN response instead. Both commands share one layout: a 3-byte fleet id,
 * a 4-byte radio id, then text from byte 7. Decode first builds a Data_TextMessagePacket and
 * replaces it only in the ESN case.
 */
using System;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Data_TextMessageOrEsnResponseDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            list.Add(CommandCode.ShortTextMessage, typeof(Data_TextMessagePacket));
            list.Add(CommandCode.LongTextMessageOrEsnResponse, typeof(Data_TextMessagePacket));
            return list;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            int sourceFleetId = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 3), typeof(int));
            int sourceRadioId = (int)KenwoodObjectDecoder.DecodeObject(data.Crop(3, 4), typeof(int));

            string message = (string)KenwoodObjectDecoder.DecodeObject(data.Crop(7), typeof(string));

            KenwoodRxPacket packet = new Data_TextMessagePacket(sourceFleetId, sourceRadioId, message);

            // The command string is rebuilt from this decoder's own registration on every call, so
            // short-message commands never reach the ESN branch.
            if (command == this.GetRegisteredCommands().AppendRootToCommand(CommandCode.LongTextMessageOrEsnResponse))
            {
                // Example: a long message whose text decodes to exactly 32 characters is read as
                // ESN data, while 31 or 33 characters stays a plain text message.
                if (message.Length == 32)//ESN Format
                {
                    // The ESN fields sit back to back after the ids: 12 bytes from offset 7, 4
                    // bytes from 19 and 12 bytes from 23. Trailing spaces are trimmed from each.
                    string receivedrid = KenwoodObjectDecoder.DecodeObject(data.Crop(7, 12), typeof(string)).ToString();
                    string id_rid = receivedrid.TrimEnd(' ');

                    string receivedziv = KenwoodObjectDecoder.DecodeObject(data.Crop(19, 4), typeof(string)).ToString();
                    string id_ziv = receivedziv.TrimEnd(' ');

                    //Kernel Data
                    string receivedkernel = KenwoodObjectDecoder.DecodeObject(data.Crop(23, 12), typeof(string)).ToString();
                    string id_kernel = receivedkernel.TrimEnd(' ');

                    ESNData_Kenwood returnedESN = new ESNData_Kenwood(id_rid, id_ziv, id_kernel);
                    packet = new Data_EsnDataResponsePacket(sourceFleetId, sourceRadioId, returnedESN);
                }
            }

            return packet;
        }
    }
}
