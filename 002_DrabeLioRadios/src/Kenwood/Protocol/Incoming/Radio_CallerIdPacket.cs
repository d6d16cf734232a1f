using System.Linq;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming {
    /// <summary>
    /// E#DARAS<TAB><ID of Individual><TAB><ID of Individual Caller><CR><LF>
    /// It reports ID of individual caller when a voice call request 
    /// from another Individual station has been received during a voice call. This 
    /// command can the control application to identify which individual made a call 
    /// back request.
    /// </summary>
    public class Radio_CallerIdPacket : Kenwood.Protocol.Incoming.BasePackets._TargetedAddressedRxPacket {
        /// <summary>
        /// Fleet and unit numbers go to the base class unchanged, and no range check is made here,
        /// so any values the parser hands in are kept as given.
        /// </summary>
        public Radio_CallerIdPacket(int source_fleet, int source_id, int target_fleet, int target_id, bool is_active)
            : base(source_fleet, source_id, target_fleet, target_id) {
            IsActive = is_active;
        }

        /// <summary>
        /// Only the constructor sets this, so it stays fixed for the life of the packet.
        /// </summary>
        public bool IsActive { get; private set; }
    }
}
