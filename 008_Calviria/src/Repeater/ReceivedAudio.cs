using System.Net;

namespace Calviria.Repeater
{
    /// <summary>
    ///     Audio received.
    /// </summary>
    /// <param name="audio">the audio received</param>
    /// <param name="endpoint">the endpoint the audio was received from</param>
    public delegate void ReceivedAudio(ICalviriaRepeaterServiceSocket socket, byte[] audio, IPEndPoint endpoint);
}
