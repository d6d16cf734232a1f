/*
 * Carries source and target digital IDs, handed to the base packet, plus an active flag set only
 * in the constructor.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming {
    public class Radio_DigitalCallerIdPacket : _TargetedAddressedDigitalRxPacket {
        private bool _isActive = false;
        public Radio_DigitalCallerIdPacket(DigitalIdType source_type, int source_id, DigitalIdType target_type, int target_id, bool is_active) : base(source_type, source_id, target_type, target_id) {
            IsActive = is_active;
        }

        /// <summary>
        /// The private setter keeps the flag fixed after construction; the constructor always
        /// overwrites the false default.
        /// </summary>
        public bool IsActive { get => _isActive; private set => _isActive = value; }
    }
}
