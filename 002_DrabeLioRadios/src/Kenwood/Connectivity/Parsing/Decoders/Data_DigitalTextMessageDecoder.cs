/*
 * Decodes digital short and long text messages into Data_DigitalTextMessagePacket, and turns some
 * long ones into ESN responses. Decode first parses the addressed text layout. If the command is
 * the long-text/ESN code and the message is under 100 characters, it reads the byte at offset 6 as
 * an ESN type and replaces the packet with a Kenwood, Nexedge, MPT or P25 ESN packet. Both
 * meanings share one command code, so only the length and that type byte tell them apart.
 */
using System;

using ValneTia.Common.ExtensionMethods;

using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Data_DigitalTextMessageDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList cmds = new KenwoodPacketDecoder_CommandToPacketList();
            cmds.AddRootCommand(CommandCode.DigitalCommand);

            // Both codes map to the same packet type; only Decode chooses the ESN form.
            cmds.Add(CommandCode.ShortTextMessage, typeof(Data_DigitalTextMessagePacket));
            cmds.Add(CommandCode.LongTextMessageOrEsnResponse, typeof(Data_DigitalTextMessagePacket));

            return cmds;
        }
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            DigitalIdType source = (DigitalIdType)DecodeObject(data.Crop(0, 1), typeof(DigitalIdType));
            int source_id = (int)DecodeObject(data.Crop(1, 5), typeof(int));
            DigitalIdType target = (DigitalIdType)DecodeObject(data.Crop(6, 1), typeof(DigitalIdType));
            int target_id = (int)DecodeObject(data.Crop(7, 5), typeof(int));
            // The message runs from byte 12 to the end of the payload, so its length depends on
            // the packet.
            string message = (string)DecodeObject(data.Crop(12), typeof(string));

            // Test to see if this packet has the correct format and length to be considered an ESN response.

            KenwoodRxPacket packet = new Data_DigitalTextMessagePacket(source, source_id, target, target_id, message);

            // The command is compared against the root plus the long-text code, so short text
            // messages are never treated as ESN responses. Messages of 100 characters or more stay
            // text packets.
            if(command == this.GetRegisteredCommands().AppendRootToCommand(
                CommandCode.LongTextMessageOrEsnResponse) 
                && message.Length < 100)
            {
                
                // Test to find which type of data we're dealing with
                EsnTypeCode data_type = (EsnTypeCode)DecodeObject(data.Crop(6, 1), typeof(EsnTypeCode));
                // Probably an ESN data command
                if (data_type == EsnTypeCode.Kenwood)
                {
                    // Kenwood layout: 12-byte fleet at 7, 4-byte unit at 19, and 12-byte serial at
                    // 23. Trailing spaces are trimmed from each field.
                    string fleet = DecodeObject(data.Crop(7, 12), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string unit = DecodeObject(data.Crop(19, 4), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string serial = DecodeObject(data.Crop(23, 12), typeof(string)).ToString().TrimEnd(new char[] { ' ' });

                    ESNData_Kenwood esn_data = new ESNData_Kenwood(fleet, unit, serial);

                    // ESN packets keep only the source type and ID, so the target and message
                    // decoded above are dropped.
                    packet = new Data_DigitalEsnResponse_KenwoodDataPacket(source, source_id, esn_data);
                }
                else if (data_type == EsnTypeCode.Nexedge)
                {
                    // Nexedge layout: 2-byte fleet at 7, 2-byte unit at 9, and 6-byte serial at
                    // 13.
                    string fleet = DecodeObject(data.Crop(7, 2), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string unit = DecodeObject(data.Crop(9, 2), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string serial = DecodeObject(data.Crop(13, 6), typeof(string)).ToString().TrimEnd(new char[] { ' ' });

                    ESNData_Nexedge esn_data = new ESNData_Nexedge(fleet, unit, serial);

                    packet = new Data_DigitalEsnResponse_NexedgeDataPacket(source, source_id, esn_data);
                }
                else if (data_type == EsnTypeCode.MPT)
                {
                    // MPT layout: 3-byte fleet at 7, 2-byte unit at 10, and 6-byte serial at 12.
                    string fleet = DecodeObject(data.Crop(7, 3), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string unit = DecodeObject(data.Crop(10, 2), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string serial = DecodeObject(data.Crop(12, 6), typeof(string)).ToString().TrimEnd(new char[] { ' ' });

                    ESNData_MPT esn_data = new ESNData_MPT(fleet, unit, serial);

                    packet = new Data_DigitalEsnResponse_MptDataPacket(source, source_id, esn_data);
                }
                else if (data_type == EsnTypeCode.P25)
                {
                    // P25 layout from offset 7: two 2-byte fleets, single bytes for effective
                    // fleet and agency, a 2-byte group, single bytes for system and site, and a
                    // 5-byte unit at 18.
                    string lrrp_fleet = DecodeObject(data.Crop(7, 2), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string fleet = DecodeObject(data.Crop(9, 2), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string effective_fleet = DecodeObject(data.Crop(11, 1), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string agency = DecodeObject(data.Crop(12, 1), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string group = DecodeObject(data.Crop(13, 2), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string system = DecodeObject(data.Crop(15, 1), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string site = DecodeObject(data.Crop(16, 1), typeof(string)).ToString().TrimEnd(new char[] { ' ' });
                    string unit = DecodeObject(data.Crop(18, 5), typeof(string)).ToString().TrimEnd(new char[] { ' ' });

                    ESNData_P25 esn_data = new ESNData_P25(lrrp_fleet, fleet, effective_fleet, agency, group, system, site, unit);

                    packet = new Data_DigitalEsnResponse_P25DataPacket(source, source_id, esn_data);
                }
                
            }

            return packet;
        }
    }
}
