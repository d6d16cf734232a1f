using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    ///   This class defines a digital packet to enable automatic GPS position sending on a target.
    /// </summary>
    public class Gps_DigitalEnableAutoReportPacket : _TargetedDigitalTxPacket
    {
        #region Event Handlers

        #region Constructors

        /// <summary>
        /// The target is given as an ID type and a numeric ID. The digital encoder writes these as
        /// one type field followed by a five-byte ID.
        /// </summary>
        public Gps_DigitalEnableAutoReportPacket(DigitalIdType target_type, int target_id)
            : base(target_type, target_id)
        {
        }

        #endregion /* Constructors */

        #endregion /* Event Handlers */
    } /* class Gps_DigitalEnableAutoReportPacket */
} /* namespace */
