/*
 * Base class for incoming digital packets that record their sender as a digital ID type and a
 * numeric ID. Both values are set once in the constructor and are read-only afterwards; derived
 * packets such as the P25 ESN response pass them through.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets
{
    public abstract class _AddressedDigitalRxPacket : KenwoodRxPacket
    {
        private DigitalIdType _SourceType;
        public DigitalIdType SourceType
        {
            get { return _SourceType; }
            private set { _SourceType = value; }
        }

        private int _SourceId;
        public int SourceId
        {
            get { return _SourceId; }
            private set { _SourceId = value; }
        }

        public _AddressedDigitalRxPacket(DigitalIdType source_type, int source_id)
        {
            this.SourceType = source_type;
            this.SourceId = source_id;
        }
    }
}
