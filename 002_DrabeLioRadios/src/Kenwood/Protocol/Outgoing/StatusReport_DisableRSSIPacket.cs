namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /* Represents a command that should be issued to the radio that will disable RSSI updates.
     */
    public class StatusReport_DisableRSSIPacket : KenwoodTxPacket
    {
        /// <summary>
        /// Has no payload. The encoder registers it under sub-command 'R'.
        /// </summary>
        public StatusReport_DisableRSSIPacket()
            : base()
        {
        }
    }
}
