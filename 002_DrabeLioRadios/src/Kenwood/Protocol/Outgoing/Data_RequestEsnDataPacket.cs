using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    ///   This packet sends a request to the target to send its ESN data back.
    /// </summary>
    public class Data_RequestEsnDataPacket : _TargetedTxPacket
    {
        #region Constructors

        /// <summary>
        /// The target is addressed by fleet and unit. The radio encoder writes these as three fleet
        /// bytes followed by four unit bytes.
        /// </summary>
        public Data_RequestEsnDataPacket(int fleet_id, int unit_id)
            : base(fleet_id, unit_id)
        {
        }

        #endregion /* Constructors */
    } /* class Data_RequestEsnDataPacket */
} /* namespace */
