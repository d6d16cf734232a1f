/*
 * Holds one integer level, stored unchecked when the packet is built.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class RSSIPacket : KenwoodRxPacket
    {
        private int mLevel;

        public RSSIPacket(int level)
        {
            Level = level;
        }

        /// <summary>
        /// The private setter leaves Level fixed after construction.
        /// </summary>
        public int Level { get => mLevel; private set => mLevel = value; }
    }
}
