/*
 * Builds the data bytes for outgoing digital packets. GetRegisteredCommands maps each packet type
 * to a command code under the digital root command. EncodePacketData picks a layout by packet
 * type: status, text and ESN requests get their own layouts, any other _TargetedDigitalTxPacket
 * gets target type plus id, and everything else falls back to the base encoder. Encoding a text
 * packet can also change that packet's command before it is sent.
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
    public class DigitalCommandEncoder : KenwoodPacketEncoder
    {
        #region Event Handlers

        #region Overrides

        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketEncoder_PacketToCommandList();
            // The code of the root command
            cmds.AddRootCommand(CommandCode.DigitalCommand);
            // The code for this packet type, 
            // or in the case of text packets, code that gets added to the root code based on packet size
            cmds.Add(typeof(Channel_GetTypePacket), 'K');
            cmds.Add(typeof(Data_SendDigitalTextMessagePacket), CommandCode.ShortTextMessage);
            cmds.Add(typeof(Data_SendDigitalStatusMessagePacket), CommandCode.ContactStatusMessage);
            cmds.Add(typeof(Data_RequestDigitalStatusPacket), CommandCode.PollStatus);
            cmds.Add(typeof(Data_RequestDigitalEsnDataPacket), CommandCode.EsnDataRequest);
            cmds.Add(typeof(Radio_StartDigitalSelectiveCallPacket), CommandCode.StartSelectiveCall_BOT);
            cmds.Add(typeof(Radio_DigitalAcceptCallPacket), CommandCode.AcceptCall);
            return cmds;
        }

        protected override byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            byte[] ret = null;
            // Exact type comparisons come first, so these three packets get their own layouts even
            // if they also derive from _TargetedDigitalTxPacket; moving the IsAssignableFrom check
            // above them would encode them without their extra fields.
            if (packet.GetType() == typeof(Data_SendDigitalStatusMessagePacket))
                ret = EncodeSendStatusMessagePacket((Data_SendDigitalStatusMessagePacket) packet);
            else if (packet.GetType() == typeof (Data_SendDigitalTextMessagePacket))
                ret = EncodeSendTextMessagePacket((Data_SendDigitalTextMessagePacket) packet);
            else if (packet.GetType() == typeof (Data_RequestDigitalEsnDataPacket))
                ret = EncodeRequestEsnDataPacket((Data_RequestDigitalEsnDataPacket) packet);
            else if (typeof(_TargetedDigitalTxPacket).IsAssignableFrom(packet.GetType()))
                ret = EncodeTargetedPacket((_TargetedDigitalTxPacket) packet);
            else
                ret = base.EncodePacketData(packet);
            return ret;
        }

        #endregion /* Overrides */

        #region Specialized Encoders

        /// <summary>
        /// Target type followed by the target id at width 5 is the shared prefix that each
        /// specialised encoder below writes before its own fields.
        /// </summary>
        private byte[] EncodeTargetedPacket(_TargetedDigitalTxPacket packet)
        {
            var ret = new List<byte>();
            var target_type = KenwoodObjectEncoder.EncodeObject(packet.TargetType);
            var target_id = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);
            ret.AddRange(target_type);
            ret.AddRange(target_id);
            return ret.ToArray();
        }

        private byte[] EncodeSendStatusMessagePacket(Data_SendDigitalStatusMessagePacket packet)
        {
            var ret = new List<byte>();
            var target_type = KenwoodObjectEncoder.EncodeObject(packet.TargetType);
            var target_id = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);
            // The status id follows the target prefix at width 3.
            var status_id = KenwoodObjectEncoder.EncodeObject(packet.StatusId, 3);
            ret.AddRange(target_type);
            ret.AddRange(target_id);
            ret.AddRange(status_id);
            return ret.ToArray();
        }

        private byte[] EncodeSendTextMessagePacket(Data_SendDigitalTextMessagePacket packet)
        {
            // Messages longer than 100 characters switch the packet's command from the registered
            // short-text code to the long-text code joined to the root. For example, 100
            // characters stay short and 101 go long. The change is written into the packet object
            // itself, before its data is encoded.
            if (packet.Message.Length > 100)
                packet.Command = registered_commands.AppendRootToCommand(CommandCode.LongTextMessageOrEsnResponse);
            var ret = new List<byte>();
            var target_type = KenwoodObjectEncoder.EncodeObject(packet.TargetType);
            var target_id = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);
            var message = KenwoodObjectEncoder.EncodeObject(packet.Message);
            ret.AddRange(target_type);
            ret.AddRange(target_id);
            ret.AddRange(message);
            return ret.ToArray();
        }

        private byte[] EncodeRequestEsnDataPacket(Data_RequestDigitalEsnDataPacket packet)
        {
            var ret = new List<byte>();
            var target_type = KenwoodObjectEncoder.EncodeObject(packet.TargetType);
            var target_id = KenwoodObjectEncoder.EncodeObject(packet.TargetId, 5);
            // The ESN type is appended after the target prefix.
            var esn_type = KenwoodObjectEncoder.EncodeObject(packet.ESN_Type);
            ret.AddRange(target_type);
            ret.AddRange(target_id);
            ret.AddRange(esn_type);
            return ret.ToArray();
        }

        #endregion /* Specialized Encoders */

        #endregion /* Event Handlers */
    } /* class DigitalCommandEncoder */
} /* namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders */
