using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to send the radio a request to start a text message call.
    /// </summary>
    public class Data_SendTextMessagePacket : _TargetedTxPacket
    {
        #region Helper Properties

        /// <summary>
        /// The message to send.
        /// </summary>
        public string Message
        {
            // The message sits in Data slot 2, after the two slots the targeted base packet is
            // expected to fill with fleet and unit ids.
            get { return (string)this.Data[2]; }
            private set { this.Data[2] = value; }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="fleet_id"></param>
        /// <param name="unit_id"></param>
        /// <param name="message"></param>
        public Data_SendTextMessagePacket(int fleet_id, int unit_id, string message) : base(fleet_id, unit_id)
        {
            // Null, empty, or space-only messages are rejected; other whitespace such as tabs
            // passes this check.
            if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(message.Trim(' '))) throw new KenwoodPacketErrorException("You must provide a message to send.");

            // Adds the slot at index 2 before Message writes to it.
            Data.Add("");

            this.Message = message;
        }
    }
}
