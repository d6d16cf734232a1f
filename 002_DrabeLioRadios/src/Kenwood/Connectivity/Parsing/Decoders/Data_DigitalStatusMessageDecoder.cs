/*
 * Maps the contact-status message under the digital command root to its packet type, and decodes
 * that message's payload into a Data_DigitalStatusMessagePacket. Decode reads five fixed-width
 * fields in order, and DecodeObject converts each one to the requested type.
 */
using System;

using ValneTia.Common.ExtensionMethods;

using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Data_DigitalStatusMessageDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList cmds = new KenwoodPacketDecoder_CommandToPacketList();
            cmds.AddRootCommand(CommandCode.DigitalCommand);

            cmds.Add(CommandCode.ContactStatusMessage, typeof(Data_DigitalStatusMessagePacket));
           
            return cmds;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // Fields sit back to back with no separators: 1-byte source type at 0, 5-byte source
            // ID at 1, 1-byte target type at 6, 5-byte target ID at 7, and 3-byte status at 12.
            DigitalIdType source_type = (DigitalIdType)DecodeObject(data.Crop(0, 1), typeof(DigitalIdType));
            int source_id = (int)DecodeObject(data.Crop(1, 5), typeof(int));
            DigitalIdType target_type = (DigitalIdType)DecodeObject(data.Crop(6, 1), typeof(DigitalIdType));
            int target_id = (int)DecodeObject(data.Crop(7, 5), typeof(int));
            int status_id = (int)DecodeObject(data.Crop(12, 3), typeof(int));

            return new Data_DigitalStatusMessagePacket(source_type, source_id, target_type, target_id, status_id);
        }
        
    }
}
