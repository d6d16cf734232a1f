/*
 * Encodes the payload of outgoing data packets: text messages, status messages, status polls and
 * ESN data requests. GetRegisteredCommands ties each packet type to its command code, and
 * EncodePacketData chooses a byte layout from the packet's runtime type. Each layout built here
 * starts with the fleet id followed by the unit id. Status packets then add a status number, and
 * text packets add the message text.
 */
using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public class DataCommandEncoder : KenwoodPacketEncoder
    {
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var list = new KenwoodPacketEncoder_PacketToCommandList();
            list.Add(typeof(Data_SendTextMessagePacket), CommandCode.ShortTextMessage);
            list.Add(typeof(Data_SendStatusMessagePacket), CommandCode.ContactStatusMessage);
            list.Add(typeof(Data_RequestStatusPacket), CommandCode.PollStatus);
            list.Add(typeof(Data_RequestEsnDataPacket), CommandCode.EsnDataRequest);
            return list;
        }

        /// <summary>
        /// The exact-type checks run before the _TargetedTxPacket test, so status and text packets
        /// get their own layouts whatever their base class; any other type goes to the base
        /// encoder.
        /// </summary>
        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            byte[] data = null;

            if (packet.GetType() == typeof(Data_SendStatusMessagePacket))
            {
                data = EncodeSendStatusMessagePacket((Data_SendStatusMessagePacket)packet);
            }
            else if (packet.GetType() == typeof(Data_SendTextMessagePacket))
            {
                data = EncodeSendTextMessagePacket((Data_SendTextMessagePacket)packet);
            }
            else if (typeof(_TargetedTxPacket).IsAssignableFrom(packet.GetType()))
            {
                data = EncodeTargetedPacket((_TargetedTxPacket)packet);
            }
            else
            {
                data = base.EncodePacketData(packet);
            }

            return data;
        }

        private byte[] EncodeTargetedPacket(_TargetedTxPacket packet)
        {
            var buffer = new List<byte>();
            // The fleet is encoded with 3 as the second argument and the unit with 4, and the
            // fleet comes first.
            var fleet = KenwoodObjectEncoder.EncodeObject(packet.FleetId, 3);
            foreach (byte b in fleet)
                buffer.Add(b);

            var unit = KenwoodObjectEncoder.EncodeObject(packet.UnitId, 4);
            foreach (byte b in unit)
                buffer.Add(b);

            return buffer.ToArray();
        }

        private byte[] EncodeSendStatusMessagePacket(Data_SendStatusMessagePacket packet)
        {
            var buffer = new List<byte>();
            var fleet = KenwoodObjectEncoder.EncodeObject(packet.FleetId, 3);
            var unit = KenwoodObjectEncoder.EncodeObject(packet.UnitId, 4);
            // The status is encoded with 2 as the second argument and appended after the fleet and
            // unit.
            var status = KenwoodObjectEncoder.EncodeObject(packet.StatusId, 2);

            buffer.AddRange(fleet);
            buffer.AddRange(unit);
            buffer.AddRange(status);

            return buffer.ToArray();
        }

        private byte[] EncodeSendTextMessagePacket(Data_SendTextMessagePacket packet)
        {
            // A message longer than 48 characters changes the packet's own Command to the root
            // prefix plus LongTextMessageOrEsnResponse: 49 characters switches to the long
            // command, while 48 stays short. The packet is changed in place before its bytes are
            // built.
            if (packet.Message.Length > 48)
                packet.Command = registered_commands.AppendRootToCommand(CommandCode.LongTextMessageOrEsnResponse);

            var buffer = new List<byte>();
            var fleet = KenwoodObjectEncoder.EncodeObject(packet.FleetId, 3);
            var unit = KenwoodObjectEncoder.EncodeObject(packet.UnitId, 4);
            // The message is encoded without a second argument, unlike the numeric ids.
            var message = KenwoodObjectEncoder.EncodeObject(packet.Message);

            buffer.AddRange(fleet);
            buffer.AddRange(unit);
            buffer.AddRange(message);

            return buffer.ToArray();
        }
    }
}
