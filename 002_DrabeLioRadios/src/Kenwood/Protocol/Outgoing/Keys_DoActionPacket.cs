using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to send the radio a request to perform a keypress action.
    /// </summary>
    public class Keys_DoActionPacket : KenwoodTxPacket
    {
        /// <summary>
        /// The keypress action to perform.
        /// </summary>
        public KeyAction Action
        {
            // Data slot 0 holds the action and slot 1 the key; the constructor creates both slots
            // before these setters run.
            get { return (KeyAction)this.Data[0]; }
            private set { this.Data[0] = value; }
        }

        /// <summary>
        /// Which key that should be affected by the action.
        /// </summary>
        public KeyCode Key
        {
            get { return (KeyCode)this.Data[1]; }
            private set { this.Data[1] = value; }
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="key"></param>
        public Keys_DoActionPacket(KeyAction action, KeyCode key)
        {
            // KeyCode.None is rejected because a key command without a key cannot be sent.
            if (key == KeyCode.None) throw new KenwoodPacketErrorException("You must specify a key for the key command.");
            // Placeholders fill slots 0 and 1 so the indexed setters below have entries to
            // overwrite; removing these would make the setters fail.
            Data.Add(KeyAction.Press);
            Data.Add(KeyCode.None);

            this.Action = action;
            this.Key = key;
        }
    }
}
