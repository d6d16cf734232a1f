namespace DrabeLio.Radios.Common.DataTypes
{
    /// <summary>
    /// An enum of the different Power levels for a Radio.
    /// </summary>
    public enum RadioPowerLevel
    {
        /// <summary>
        /// Numeric values are explicit, so reordering the members keeps their values.
        /// </summary>
        High = 0,
        Low = 1
    }
}
