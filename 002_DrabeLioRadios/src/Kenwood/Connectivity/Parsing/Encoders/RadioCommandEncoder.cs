/*
 * Builds the data bytes for call packets. GetRegisteredCommands maps the start/end call and
 * selective-call packets to their command codes without a root command. EncodePacketData gives any
 * _TargetedTxPacket a fleet-and-unit layout and sends every other packet to the base encoder.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;
using ValneTia.Common;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class RadioCommandEncoder : KenwoodPacketEncoder
    {
        #region Event Handlers

        #region Overrides

        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketEncoder_PacketToCommandList();
            // Unlike the digital encoder, this one registers no root command, so each packet maps
            // to its CommandCode alone.
            cmds.Add(typeof(Radio_StartCallPacket), CommandCode.StartCall);
            cmds.Add(typeof(Radio_EndCallPacket), CommandCode.EndCall);
            cmds.Add(typeof(Radio_StartSelectiveCallPacket), CommandCode.StartSelectiveCall_BOT);
            cmds.Add(typeof(Radio_EndSelectiveCallPacket), CommandCode.EndSelectiveCall_EOT);
            return cmds;
        }

        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            byte[] ret = null;
            // IsAssignableFrom also matches subclasses, so every packet derived from
            // _TargetedTxPacket takes this layout.
            if (typeof(_TargetedTxPacket).IsAssignableFrom(packet.GetType()))
                ret = EncodeTargetedPacket((_TargetedTxPacket) packet);
            else
                ret = base.EncodePacketData(packet);
            return ret;
        }
        #endregion /* Overrides */

        #region Specialized Encoders

        private byte[] EncodeTargetedPacket(_TargetedTxPacket packet)
        {
            var ret = new List<byte>();
            // The fleet id at width 3 comes before the unit id at width 4, seven bytes in that
            // fixed order.
            var fleet_id_bytes = KenwoodObjectEncoder.EncodeObject(packet.FleetId, 3);
            var unit_id_bytes = KenwoodObjectEncoder.EncodeObject(packet.UnitId, 4);
            ret.AddRange(fleet_id_bytes);
            ret.AddRange(unit_id_bytes);
            return ret.ToArray();
        }

        #endregion /* Specialized Encoders */

        #endregion /* Event Handlers */
    } /* class RadioCommandEncoder */
} /* namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders */
