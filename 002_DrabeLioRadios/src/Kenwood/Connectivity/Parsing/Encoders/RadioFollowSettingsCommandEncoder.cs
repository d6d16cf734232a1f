using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    /// <summary>
    /// A specialized command encoder to correctly format command packets to be sent to the radio.
    /// </summary>
    public class RadioFollowSettingsCommandEncoder : KenwoodPacketEncoder
    {
        #region KenwoodPacketEncoder Overrides

        /// <summary>
        /// Returns the list of supported commands that this encoder can support.
        /// </summary>
        /// <returns></returns>
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            KenwoodPacketEncoder_PacketToCommandList commands = new KenwoodPacketEncoder_PacketToCommandList();
            // The root command is registered before the packet mappings; each packet type is
            // paired with a call command code under that root.
            commands.AddRootCommand(CommandCode.FollowChannelSetting);
            // Start and end follow-settings calls map to the shared StartCall and EndCall codes,
            // so the root command is what tells them apart from plain calls.
            commands.Add(typeof(Radio_StartFollowSettingsCallPacket), CommandCode.StartCall);
            commands.Add(typeof(Radio_EndFollowSettingsCallPacket), CommandCode.EndCall);

            return commands;
        }

        #endregion
    }
}
