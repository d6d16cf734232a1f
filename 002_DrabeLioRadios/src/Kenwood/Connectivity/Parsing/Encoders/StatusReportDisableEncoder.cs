/*
 * Registers each outgoing status-report disable packet against its command characters. Each packet
 * type is identified by the transceiver status-update code, the sub-group character '2', and a
 * one-character suffix.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class StatusReportDisableEncoder : KenwoodPacketEncoder
    {
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            KenwoodPacketEncoder_PacketToCommandList cmds = new KenwoodPacketEncoder_PacketToCommandList();
            cmds.AddRootCommand(CommandCode.TranceiverStatusUpdate);

            // List of command sub-groups.
            cmds.AddRootCommand('2');
            
            // Each suffix is a single character, including the non-letter '['. Changing one
            // changes the command used for that packet type.
            cmds.Add(typeof(StatusReport_DisableAllPacket), '0');

            cmds.Add(typeof(StatusReport_DisableFunctionPacket), 'A');
            cmds.Add(typeof(StatusReport_DisableDisplayPacket), 'E');
            cmds.Add(typeof(StatusReport_DisableVolumePacket), 'K');
            cmds.Add(typeof(StatusReport_DisableRSSIPacket), 'R');
            cmds.Add(typeof(StatusReport_DisableKeysPacket), '[');

            return cmds;
        }
    }
}
