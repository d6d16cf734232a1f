/*
 * Holds a received packet's source and target fleet and ID, handled by the base class, plus an
 * active flag.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

    public class Radio_GroupCallPacket : _TargetedAddressedRxPacket
    {
        public Radio_GroupCallPacket(int source_fleet, int source_id, int target_fleet, int target_id, bool is_active)
            : base(source_fleet, source_id, target_fleet, target_id)
        {
            IsActive = is_active;
        }
        /// <summary>
        /// Only the constructor assigns this, so it never changes afterwards.
        /// </summary>
        public bool IsActive { get; private set; }
    }
}
