/*
 * Encodes outgoing digital remote-function commands (monitor, stun and revive) under the digital
 * and remote-function root commands. The monitor packet carries a silent flag and a duration.
 * Other targeted packets carry only target type and ID, and anything else uses the base encoder.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class DigitalRemoteCommandEncoder : KenwoodPacketEncoder
    {
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketEncoder_PacketToCommandList();

            cmds.AddRootCommand(CommandCode.DigitalCommand);
            cmds.AddRootCommand(CommandCode.RemoteFunction);

            cmds.Add(typeof(Remote_DigitalMonitorRadioPacket), '0');
            cmds.Add(typeof(Remote_DigitalStunRadioPacket), '4');
            cmds.Add(typeof(Remote_DigitalReviveRadioPacket), '5');

            return cmds;
        }

        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            byte[] data = null;

            // The monitor check must precede the targeted-base check so that its longer layout is
            // used.
            if (packet.GetType() == typeof(Remote_DigitalMonitorRadioPacket))
            {
                data = EncodeRemoteMonitorPacket((Remote_DigitalMonitorRadioPacket)packet);
            }
            else if (typeof(Protocol.Outgoing.BasePackets._TargetedDigitalTxPacket).IsAssignableFrom(packet.GetType()))
            {
                data = EncodeTargetedPacket((Protocol.Outgoing.BasePackets._TargetedDigitalTxPacket)packet);
            }
            else
            {
                data = base.EncodePacketData(packet);
            }

            return data;
        }

        /// <summary>
        /// Payload order is target type (width 1), target ID (width 5), a single silent character,
        /// and the time in seconds (width 3). The silent character is 'S' when Silent is true and
        /// '0' otherwise.
        /// </summary>
        private byte[] EncodeRemoteMonitorPacket(Remote_DigitalMonitorRadioPacket packet)
        {
            char cSilent = (packet.Silent) ? 'S' : '0';

            List<byte> data = new List<byte>();

            byte[] ids = KenwoodObjectEncoder.EncodeObject(packet.TargetType, 1);
            byte[] did = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);
            byte[] silent = KenwoodObjectEncoder.EncodeObject(cSilent);
            byte[] time = KenwoodObjectEncoder.EncodeObject(packet.TimeInSeconds, 3);

            data.AddRange(ids);
            data.AddRange(did);
            data.AddRange(silent);
            data.AddRange(time);

            return data.ToArray();
        }

        private byte[] EncodeTargetedPacket(Protocol.Outgoing.BasePackets._TargetedDigitalTxPacket packet)
        {
            List<byte> data = new List<byte>();

            // The target type has no width argument here, unlike the monitor layout, which passes
            // width 1.
            byte[] ids = KenwoodObjectEncoder.EncodeObject(packet.TargetType);
            byte[] did = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);

            data.AddRange(ids);
            data.AddRange(did);

            return data.ToArray();
        }
    }
}
