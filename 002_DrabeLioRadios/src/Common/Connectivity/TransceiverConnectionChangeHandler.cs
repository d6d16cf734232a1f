namespace DrabeLio.Radios.Common.Connectivity
{
    /// <summary>
    /// Defines the signature of the transceiver connection change event handlers.
    /// </summary>
    public delegate void TransceiverConnectionChangeHandler();
}
