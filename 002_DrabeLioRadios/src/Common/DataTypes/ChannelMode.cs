namespace DrabeLio.Radios.Common.DataTypes
{
    /// <summary>
    /// Represents a channel's analog/digital mode.
    /// </summary>
    public enum ChannelMode
    {
        /// <summary>
        /// The channel is analog.
        /// </summary>
        Analog = (int)'0',

        /// <summary>
        /// The channel is digital.
        /// </summary>
        Digital = (int)'1',

        /// <summary>
        /// Mixed-mode values follow the same ASCII digit scheme as Analog and Digital.
        /// </summary>
        MixedMode_AnalogTx = (int)'2',

        MixedMode_DigitalTx = (int)'3'
    }
}
