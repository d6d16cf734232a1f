namespace DrabeLio.Radios.Common.DataTypes
{
    /// <summary>
    /// Represents the states that an ANI transmission can exist in.
    /// </summary>
    public enum TxAniType
    {
        /// <summary>
        /// Ani signal is not sent.
        /// </summary>
        None = 0,

        /// <summary>
        /// Ani signal is sent at the start of Tx.
        /// Beginning of Transmission.
        /// </summary>
        BOT,

        /// <summary>
        /// Ani signal is sent at the end of Tx.
        /// End of Transmission
        /// </summary>
        EOT,

        /// <summary>
        /// Ani signal is sent at the start of Tx and at the end of Tx.
        /// </summary>
        Both,
    }
}
