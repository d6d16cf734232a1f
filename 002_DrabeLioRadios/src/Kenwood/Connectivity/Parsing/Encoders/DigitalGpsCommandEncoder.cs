/*
 * Encodes outgoing digital GPS commands. GetRegisteredCommands chains the digital and GPS root
 * commands and maps each GPS packet type to a sub-command character. EncodePacketData picks a
 * payload layout by packet type. Setting the update interval writes target, ID and three
 * intervals; other targeted packets write only target type and ID; anything else falls back to the
 * base encoder.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class DigitalGpsCommandEncoder : KenwoodPacketEncoder
    {
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketEncoder_PacketToCommandList();

            cmds.AddRootCommand(CommandCode.DigitalCommand);
            cmds.AddRootCommand(CommandCode.GpsCommand);

            cmds.Add(typeof(Gps_DigitalEnableAutoReportPacket), '1');
            cmds.Add(typeof(Gps_DigitalDisableAutoReportPacket), '2');
            cmds.Add(typeof(Gps_DigitalPollRequestPacket), '3');
            cmds.Add(typeof(Gps_DigitalGetUpdateIntervalPacket), '6');
            cmds.Add(typeof(Gps_DigitalSetUpdateIntervalPacket), '7');

            return cmds;
        }

        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            byte[] data = null;

            // The exact-type test comes before the base-type test, so the set-interval packet gets
            // its interval layout even if it also derives from the targeted base.
            if (packet.GetType() == typeof(Gps_DigitalSetUpdateIntervalPacket))
            {
                data = EncodeSetUpdateIntervalPacket((Gps_DigitalSetUpdateIntervalPacket)packet);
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
        /// Fields are appended in a fixed order with the widths passed to the encoder: target type
        /// 1, target ID 5, then the ignition-on, ignition-off and time-mark intervals at 4 each.
        /// </summary>
        private byte[] EncodeSetUpdateIntervalPacket(Gps_DigitalSetUpdateIntervalPacket packet)
        {
            List<byte> data = new List<byte>();

            byte[] ids = KenwoodObjectEncoder.EncodeObject(packet.TargetType, 1);
            byte[] did = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);
            byte[] ignOnInterval = KenwoodObjectEncoder.EncodeObject(packet.IgnOnInterval, 4);
            byte[] ignOffInterval = KenwoodObjectEncoder.EncodeObject(packet.IgnOffInterval, 4);
            byte[] timeMarkInterval = KenwoodObjectEncoder.EncodeObject(packet.TMarkInterval, 4);

            data.AddRange(ids);
            data.AddRange(did);
            data.AddRange(ignOnInterval);
            data.AddRange(ignOffInterval);
            data.AddRange(timeMarkInterval);

            return data.ToArray();
        }

        private byte[] EncodeTargetedPacket(Protocol.Outgoing.BasePackets._TargetedDigitalTxPacket packet)
        {
            List<byte> data = new List<byte>();

            // Unlike the set-interval layout, the target type is encoded here without an explicit
            // width, so its length is whatever the encoder's default gives.
            byte[] ids = KenwoodObjectEncoder.EncodeObject(packet.TargetType);
            byte[] did = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);

            data.AddRange(ids);
            data.AddRange(did);

            return data.ToArray();
        }
    }
}
