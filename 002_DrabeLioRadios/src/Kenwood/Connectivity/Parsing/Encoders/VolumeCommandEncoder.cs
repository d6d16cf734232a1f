/*
 * Encodes the set-volume command as the volume value at width 2 under its own command code, with
 * no sub-command character.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.BasePackets;
using DrabeLio.Radios.Kenwood.DataTypes.EncodeDataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class VolumeCommandEncoder : KenwoodPacketEncoder
    {
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketEncoder_PacketToCommandList();

            cmds.Add(typeof(Status_SetVolumePacket), CommandCode.SetVolume);
            
            return cmds;
        }

        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            // The direct cast throws InvalidCastException for any other packet type, so only the
            // registered volume packet may reach this encoder.
            var pkt = (Status_SetVolumePacket)packet;

            List<byte> data = new List<byte>();

            byte[] arrVolume = KenwoodObjectEncoder.EncodeObject(pkt.Volume, 2);

            data.AddRange(arrVolume);

            return data.ToArray();
        }
    }
}
