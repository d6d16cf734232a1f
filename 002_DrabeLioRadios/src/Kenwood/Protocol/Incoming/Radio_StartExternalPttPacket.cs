namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    /* Packet representing an incoming external PTT start command from a KWD radio.
     */
    public class Radio_StartExternalPttPacket : KenwoodRxPacket
    {
        /// <summary>
        /// Incoming packet with no payload. Its type alone carries the meaning.
        /// </summary>
        public Radio_StartExternalPttPacket() : base()
        {
        }
    }
}
