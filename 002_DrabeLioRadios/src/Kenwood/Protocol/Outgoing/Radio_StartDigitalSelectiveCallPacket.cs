using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to send the radio a request to start a digital selective call.
    /// </summary>
    public class Radio_StartDigitalSelectiveCallPacket : _TargetedDigitalTxPacket
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="target_type"></param>
        /// <param name="target_id"></param>
        public Radio_StartDigitalSelectiveCallPacket(DigitalIdType target_type, int target_id) : base(target_type, target_id)
        {
        }
    }
}
