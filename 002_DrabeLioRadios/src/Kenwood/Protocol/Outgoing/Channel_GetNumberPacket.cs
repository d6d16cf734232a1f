namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    ///   This packet sends a request to the target to send its channel number back.
    /// </summary>
    public class Channel_GetNumberPacket : BasePackets._Status_RequestInfoPacket
    {
        #region Constructors

        /// <summary>
        /// Carries no fields of its own; what it requests comes from its type alone.
        /// </summary>
        public Channel_GetNumberPacket()
        {
        }

        #endregion /* Constructors */
    } /* class Channel_GetNumberPacket */
} /* namespace */
