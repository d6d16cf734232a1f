/*
 * Turns outgoing GPS packets into command bytes: the GPS root command code, a one-character
 * subcommand per packet type, and a body built from the packet's fields. EncodePacketData picks
 * the body format by packet type. It checks for the set-interval packet first, then for any
 * targeted packet, and otherwise falls back to the base encoder. Because the exact-type check
 * comes first, the set-interval packet gets its longer body even if it also derives from the
 * targeted base.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    /// <summary>
    /// A command encoder specifically around Gps commands.
    /// </summary>
    public class GpsCommandEncoder : KenwoodPacketEncoder
    {
        #region KenwoodPacketEncoder Overrides

        /// <summary>
        /// Returns the list of supported commands that this encoder can support.
        /// </summary>
        /// <returns></returns>
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            // Each packet type listed here is mapped to its subcommand character under the GPS
            // root code.
            KenwoodPacketEncoder_PacketToCommandList commands = new KenwoodPacketEncoder_PacketToCommandList();
            commands.AddRootCommand(CommandCode.GpsCommand);
            commands.Add(typeof(Gps_EnableAutoReportPacket), '1');
            commands.Add(typeof(Gps_DisableAutoReportPacket), '2');
            commands.Add(typeof(Gps_PollRequestPacket), '3');
            commands.Add(typeof(Gps_GetUpdateIntervalPacket), '6');
            commands.Add(typeof(Gps_SetUpdateIntervalPacket), '7');

            return commands;
        }

        /// <summary>
        /// Overridden to allow packet-specific encoding about Gps command packets.
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            byte[] bytes = null;

            // This is an exact type comparison, so a subclass of Gps_SetUpdateIntervalPacket would
            // not match and would fall through to the later branches.
            if (packet.GetType() == typeof(Gps_SetUpdateIntervalPacket))
            {
                bytes = EncodeSetUpdateIntervalPacket((Gps_SetUpdateIntervalPacket)packet);
            }
            else if (typeof(Protocol.Outgoing.BasePackets._TargetedTxPacket).IsAssignableFrom(packet.GetType()))
            {
                // IsAssignableFrom matches subclasses, so this branch covers
                // Gps_DisableAutoReportPacket and any other packet derived from _TargetedTxPacket.
                bytes = EncodeTargetedPacket((Protocol.Outgoing.BasePackets._TargetedTxPacket)packet);
            }
            else
            {
                // Packets without a fleet and unit target use the generic encoding from
                // KenwoodPacketEncoder.
                bytes = base.EncodePacketData(packet);
            }

            return bytes;
        }

        /// <summary>
        /// Encodes a packet that inherits from _TargetedTxPacket.
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private byte[] EncodeTargetedPacket(Protocol.Outgoing.BasePackets._TargetedTxPacket packet)
        {
            List<byte> list = new List<byte>();
            // The body is the encoded FleetId (passed with 3) followed directly by the encoded
            // UnitId (passed with 4), with no separator.
            byte[] data = KenwoodObjectEncoder.EncodeObject(packet.FleetId, 3);
            foreach (byte x in data)
                list.Add(x);
            data = KenwoodObjectEncoder.EncodeObject(packet.UnitId, 4);
            foreach (byte x in data)
                list.Add(x);

            return list.ToArray();
        }

        /// <summary>
        /// Encodes a Gps_SetUpdateIntervalPacket object.
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        private byte[] EncodeSetUpdateIntervalPacket(Gps_SetUpdateIntervalPacket packet)
        {
            List<byte> list = new List<byte>();
            byte[] data1 = KenwoodObjectEncoder.EncodeObject(packet.FleetId, 3);
            byte[] data2 = KenwoodObjectEncoder.EncodeObject(packet.UnitId, 4);
            byte[] data3 = KenwoodObjectEncoder.EncodeObject(packet.IgnOnInterval, 4);
            byte[] data4 = KenwoodObjectEncoder.EncodeObject(packet.IgnOffInterval, 4);
            byte[] data5 = KenwoodObjectEncoder.EncodeObject(packet.TMarkInterval, 4);

            // The order is fixed: FleetId, UnitId, IgnOnInterval, IgnOffInterval, then
            // TMarkInterval. The first two fields are encoded exactly as in EncodeTargetedPacket.
            list.AddRange(data1);
            list.AddRange(data2);
            list.AddRange(data3);
            list.AddRange(data4);
            list.AddRange(data5);

            return list.ToArray();
        }

        #endregion
    }
}
