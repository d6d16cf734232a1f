/*
 * Incoming Kenwood packet holding a key code with its reported condition, both set once in the
 * constructor and read-only to callers.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Keys_ConditionPacket : KenwoodRxPacket
    {
        public KeyCode Key { get; private set; }
        public ResponseCode Condition { get; private set; }

        public Keys_ConditionPacket(KeyCode key, ResponseCode condition)
        {
            Key = key;
            Condition = condition;
        }
    }
}
