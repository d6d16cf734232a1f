/*
 * Base classes for received packets that carry addresses or an on/off state. Analog packets hold a
 * source fleet and id, and targeted ones add a target fleet and id. The targeted digital packets
 * hold a DigitalIdType and an id for the target, with the source pair kept in their base. Every
 * property shown here is set once, in a constructor.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets
{
    /// <summary>
    /// A packet from an analog radio (fleet and unit).
    /// </summary>
    public abstract class _AddressedRxPacket : KenwoodRxPacket
    {
        protected _AddressedRxPacket(int source_fleet, int source_id)
        {
            SourceFleet = source_fleet;
            SourceId = source_id;
        }

        public int SourceFleet { get; private set; }
        public int SourceId { get; private set; }
    }

    public abstract class _TargetedAddressedRxPacket : _AddressedRxPacket
    {
        protected _TargetedAddressedRxPacket(int source_fleet, int source_id, int target_fleet, int target_id)
            : base(source_fleet, source_id)
        {
            TargetFleet = target_fleet;
            TargetId = target_id;
        }

        public int TargetFleet { get; private set; }
        public int TargetId { get; private set; }
    }

    /// <summary>
    /// Digital addresses are a DigitalIdType and a number instead of a fleet and unit. The source
    /// type and id are passed to the base class.
    /// </summary>
    public abstract class _TargetedAddressedDigitalRxPacket : _AddressedDigitalRxPacket
    {
        protected _TargetedAddressedDigitalRxPacket(DigitalIdType source_type, int source_id, DigitalIdType target_type, int target_id)
            : base(source_type, source_id)
        {
            TargetType = target_type;
            TargetId = target_id;
        }

        public DigitalIdType TargetType { get; private set; }
        public int TargetId { get; private set; }
    }

    /// <summary>
    /// A report that something turned on or off.
    /// </summary>
    public abstract class _StateChangePacket : KenwoodRxPacket
    {
        protected _StateChangePacket(bool state)
        {
            State = state;
        }

        public bool State { get; private set; }
    }
}
