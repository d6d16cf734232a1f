namespace Calviria.Repeater
{
    /// <summary>
    /// Handler to signify time to send the audio out some other interface.
    /// </summary>
    /// <param name="audio">the audio file to transmit</param>
    public delegate void AudioReceived(CalviriaRepeaterServer server, byte[] audio);
}
