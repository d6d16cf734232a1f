namespace DrabeLio.Radios.Common.DataTypes
{
    /// <summary>
    /// Represents the current state of the radio's audio processing.
    /// </summary>
    public enum SoundState
    {
        /// <summary>
        /// The radio is not currently sending or receiving audio.
        /// </summary>
        Idle,

        /// <summary>
        /// The radio is receiving audio from the radio speaker.
        /// </summary>
        Receiving,

        /// <summary>
        /// The radio is sending audio from the radio microphone.
        /// </summary>
        Sending
    }

    /// <summary>
    /// A callback specification for handling the SoundStateChanged event.
    /// </summary>
    public delegate void SoundStateChangedHandler(SoundState state);
}
