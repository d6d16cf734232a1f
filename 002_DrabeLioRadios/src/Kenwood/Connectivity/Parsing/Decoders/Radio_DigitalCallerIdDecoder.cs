/*
 * Turns the data bytes of a digital caller-id reply into a Radio_DigitalCallerIdPacket.
 * GetRegisteredCommands tells the parser that this decoder handles the CallerId code under the
 * digital root command. Decode then reads fixed-width fields from the data in a fixed order.
 */
using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    /// <summary>
    ///   Parsing decoder for received packets of type <see cref = "Radio_DigitalCallerIdPacket" />.
    /// </summary>
    public class Radio_DigitalCallerIdDecoder : KenwoodPacketDecoder
    {
        #region Event Handlers

        #region Overrides

        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketDecoder_CommandToPacketList();
            // The code of the root command
            cmds.AddRootCommand(CommandCode.DigitalCommand);
            // The code for this packet type, 
            cmds.Add(CommandCode.CallerId, typeof(Radio_DigitalCallerIdPacket));
            return cmds;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // Fields are read back to back as flag, source type, five-byte source id, destination
            // type and five-byte destination id, so 13 bytes in all. The fleet flag comes first in
            // the data but is passed last to the packet constructor.
            var is_system_fleet = (bool) KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof (bool));
            var source_type = (DigitalIdType) KenwoodObjectDecoder.DecodeObject(data.Crop(1, 1), typeof (DigitalIdType));
            var source_id = (int) KenwoodObjectDecoder.DecodeObject(data.Crop(2, 5), typeof (int));
            var destination_type = (DigitalIdType) KenwoodObjectDecoder.DecodeObject(data.Crop(7, 1), typeof (DigitalIdType));
            var destination_id = (int) KenwoodObjectDecoder.DecodeObject(data.Crop(8, 5), typeof (int));
            return new Radio_DigitalCallerIdPacket(source_type, source_id, destination_type, destination_id,
                                                   is_system_fleet);
        }

        #endregion /* Overrides */

        #endregion /* Event Handlers */
    } /* class Radio_DigitalCallerIdDecoder */
} /* namespace */
