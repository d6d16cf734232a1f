using System;

using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    // Does an action on a key on a KWD radio.
    public class Keys_DoActionWithConditionPacket : KenwoodTxPacket
    {
        // Creates a packet
        public Keys_DoActionWithConditionPacket(KeyActionForCondition action, KeyCode key)
            : base()
        {
            // KeyCode.None is refused, so a built packet always names a real key.
            if (key == KeyCode.None)
                throw new KenwoodPacketErrorException("You must specify a key for the key command.");

            // Add init values
            Data.Add(KeyActionForCondition.Press);
            // Placeholders fill Data[0] and Data[1] so the setters below can assign by index.
            // Action must stay at position 0 and Key at position 1.
            Data.Add(KeyCode.None);

            Action = action;
            Key = key;
        }
        #region Properties
        // Action to effect on the key.
        public KeyActionForCondition Action
        {
            get { return (KeyActionForCondition)Data[0]; }
            private set { Data[0] = value; }
        }
        // Key to perform the action on
        public KeyCode Key
        {
            get { return (KeyCode)Data[1]; }
            private set { Data[1] = value; }
        }
        #endregion
    }
}
