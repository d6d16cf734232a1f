using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets
{
    /// <summary>
    /// A command to a digital unit or group: Data[0] the id type, Data[1] the id.
    /// </summary>
    public abstract class _TargetedDigitalTxPacket : KenwoodTxPacket
    {
        protected _TargetedDigitalTxPacket(DigitalIdType target_type, int target_id)
        {
            Data.Add(target_type);
            Data.Add(target_id);
        }

        public DigitalIdType TargetType { get { return (DigitalIdType)Data[0]; } }
        public int TargetId { get { return (int)Data[1]; } }
    }
}
