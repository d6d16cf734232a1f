/*
 * Registers the two key-press packet types with their command codes and no root command, so each
 * is encoded as a single command character.
 */
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    /// <summary>
    /// Encodes Key commands.
    /// </summary>
    public class KeyCommandEncoder : KenwoodPacketEncoder
    {
        /// <summary>
        /// Gets the registered commands and their encoders.
        /// </summary>
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            KenwoodPacketEncoder_PacketToCommandList list = new KenwoodPacketEncoder_PacketToCommandList();
            // Add throws on a non-Tx type or a duplicate, so each packet type may appear here only
            // once.
            list.Add(typeof(Keys_DoActionPacket), CommandCode.KeyCommand);
            list.Add(typeof(Keys_DoActionWithConditionPacket), CommandCode.KeyCommandWithCondition);
            return list;
        }
    }
}
