/*
 * Incoming packet that holds a single volume value, set by the constructor; the private setter
 * keeps it read-only afterwards.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Status_VolumeInfoPacket : KenwoodRxPacket
    {
        private int _Volume;

        public Status_VolumeInfoPacket(int volume)
        {
            this.Volume = volume;
        }

        public int Volume
        {
            get { return _Volume; }
            private set { _Volume = value; }
        }

    }
}
