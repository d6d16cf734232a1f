namespace Calviria.Repeater
{
    using System;
    using System.Net;

    /// <summary>
    ///     Represents a service socket ready for use in communicating with
    ///     a peer.
    /// </summary>
    public interface ICalviriaRepeaterServiceSocket : IDisposable
    {
        /// <summary>
        ///     Send a packet.
        /// </summary>
        /// <param name="packet">the packet to send</param>
        /// <param name="endpoint">the endpoint to send the packet to</param>
        void SendTo(HSTRPPacket packet, IPEndPoint endpoint);

        /// <summary>
        /// Send audio data.
        /// </summary>
        /// <param name="voicePacket"></param>
        /// <param name="endpoint"></param>
        void SendAudioTo(VoicePacket voicePacket, IPEndPoint endpoint);

        /// <summary>
        ///     Event is fired when audio has been received by the repeater service.
        /// </summary>
        event ReceivedAudio AudioReceived;

        /// <summary>
        ///     Event is fired when a packet has been received by the repeater service.
        /// </summary>
        event ReceivedHstrpPacket PacketReceived;
    }
}
