/*
 * Incoming GPS result holding a fix flag, signed decimal-degree coordinates and a speed, all set
 * once by the constructor.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets
{
    public class Gps_ResponsePacket : KenwoodRxPacket
    {
        public Gps_ResponsePacket(bool hasPosition, double latitude, double longitude, double speedInMph)
        {
            HasPosition = hasPosition;
            Latitude = latitude;
            Longitude = longitude;
            SpeedInMph = speedInMph;
        }

        public bool HasPosition { get; private set; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        /// <summary>
        /// The decoder stores -1 here when the speed text can't be parsed, and 0 for sentences
        /// without speed.
        /// </summary>
        public double SpeedInMph { get; private set; }
    }
}
