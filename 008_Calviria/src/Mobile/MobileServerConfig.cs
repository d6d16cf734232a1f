namespace Calviria.Mobile
{
    /// <summary>
    /// The mobile radio's id, its CAI networks and the UDP ports of its services.
    /// </summary>
    public class MobileServerConfig
    {
        public byte CaiNetworkId { get; private set; }
        public byte CaiGroupId { get; private set; }
        public uint MobileRadioId { get; private set; }
        public int GPSPort { get; set; }
        public int RCPPort { get; set; }
        public int RRSPort { get; set; }
        public int TelemetryPort { get; set; }
        public int TMSPort { get; set; }

        public MobileServerConfig(byte caiNetworkId, byte caiGroupId, uint mobileRadioId)
        {
            CaiNetworkId = caiNetworkId;
            CaiGroupId = caiGroupId;
            MobileRadioId = mobileRadioId;
        }
    }
}
