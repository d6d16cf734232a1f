/*
 * Outgoing digital text message sent to a typed target id. The constructor rejects a null, empty
 * or all-space message before storing it.
 */
using System;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Data_SendDigitalTextMessagePacket : _TargetedDigitalTxPacket
    {
        public Data_SendDigitalTextMessagePacket(DigitalIdType target_type, int target_id, string message)
            : base(target_type, target_id)
        {
            if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(message.Trim(' ')))
                throw new KenwoodPacketErrorException("You must provide a message to send.");

            // Message reads and writes Data[2], so this slot must exist before the setter runs.
            // The text is stored as given, without trimming.
            Data.Add("");//Position 2
            this.Message = message;
        }

        public string Message
        {
            get { return (string)this.Data[2]; }
            private set { Data[2] = value; }
        }
    }
}
