/*
 * Encodes the six auto-report toggle packets, each mapped to its own command code, and writes the
 * toggle state as one character: 'E' when enabled and 'D' when disabled. The base
 * KenwoodPacketEncoder places the command code before these bytes and the sequence number after
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class AutoReportToggleEncoder : KenwoodPacketEncoder
    {
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var list = new KenwoodPacketEncoder_PacketToCommandList();

            list.Add(typeof(Report_ToggleSquelchPacket), CommandCode.SquelchOpen);
            list.Add(typeof(Report_ToggleAudioPacket), CommandCode.AudioMute);
            list.Add(typeof(Report_ToggleHornAlertPacket), CommandCode.HornAlert);
            list.Add(typeof(Report_ToggleStunPacket), CommandCode.Stun);
            list.Add(typeof(Report_ToggleRxConditionsPacket), CommandCode.RxConditionsReport);
            list.Add(typeof(Report_ToggleTxConditionsPacket), CommandCode.TxConditionsReport);
            
            return list;
        }

        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            // The cast assumes every registered packet type derives from _AutoReportTogglePacket.
            var apacket = (_AutoReportTogglePacket)packet;
            var bytes = new List<byte>();

            char status = apacket.Status ? 'E' : 'D';
            byte[] arr = KenwoodObjectEncoder.EncodeObject(status);

            foreach (byte b in arr) bytes.Add(b);

            return bytes.ToArray();
        }
    }
}
