using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    ///   This class defines a packet to enable automatic GPS position sending on a target.
    /// </summary>
    public class Gps_EnableAutoReportPacket : _TargetedTxPacket
    {
        #region Event Handlers

        #region Constructors

        /// <summary>
        /// The target is addressed by fleet and unit, which become a three-byte fleet field and a
        /// four-byte unit field when encoded.
        /// </summary>
        public Gps_EnableAutoReportPacket(int fleet_id, int unit_id)
            : base(fleet_id, unit_id)
        {
        }

        #endregion /* Constructors */

        #endregion /* Event Handlers */
    } /* class Gps_EnableAutoReportPacket */
} /* namespace */
