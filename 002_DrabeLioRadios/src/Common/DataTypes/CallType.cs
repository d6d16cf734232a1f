namespace DrabeLio.Radios.Common.DataTypes
{
    /// <summary>
    /// Represents the type of an incoming radio call.
    /// </summary>
    public enum CallType
    {
        /// <summary>
        /// Represents a private call.
        /// </summary>
        Private,
        /// <summary>
        /// Represents a group call.
        /// </summary>
        Group,
        /// <summary>
        /// Represents a broadcast call.
        /// </summary>
        Broadcast
    }
}
