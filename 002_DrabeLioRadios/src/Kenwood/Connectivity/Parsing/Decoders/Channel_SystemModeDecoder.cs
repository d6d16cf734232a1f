using System;
using System.Linq;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    /// <summary>
    /// A specialized command decoder to correctly convert command packets received from the radio to object form.
    /// </summary>
    public class Channel_SystemModeDecoder : KenwoodPacketDecoder
    {
        #region KenwoodPacketDecoder Overrides

        /// <summary>
        /// Returns the list of registered commands that this decoder supports.
        /// </summary>
        /// <returns></returns>
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList commands = new KenwoodPacketDecoder_CommandToPacketList();
            // Only the 'K' sub-command under the digital root is decoded here, always into a
            // Channel_TypePacket.
            commands.AddRootCommand(CommandCode.DigitalCommand);
            commands.Add('K', typeof(Channel_TypePacket));
            return commands;
        }

        /// <summary>
        /// Decodes the channel mode and system mode from the packet data, one byte each. The data
        /// must hold at least two bytes.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // The first byte is the channel mode, for example '1' for Digital, matching the
            // character values in ChannelMode.
            ChannelMode channelType = (ChannelMode)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(ChannelMode));
            // The second byte is the system mode, for example '0' for Conventional.
            SystemMode systemType = (SystemMode)KenwoodObjectDecoder.DecodeObject(data.Crop(1, 1), typeof(SystemMode));

            return new Channel_TypePacket(channelType, systemType);
        }

        #endregion
    }
}
