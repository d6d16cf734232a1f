using ProtoBuf;

namespace RTPProtocol.Protobuf
{
    /// <summary>
    /// A user's last position in the RTP header. The tags are this gateway's own choice: no
    /// recorder contract for them is at hand.
    /// </summary>
    [ProtoContract]
    public class GPSData
    {
        [ProtoMember(1)]
        public float Latitude { get; set; }

        [ProtoMember(2)]
        public float Longitude { get; set; }

        [ProtoMember(3)]
        public float Speed { get; set; }

        public GPSData()
        {
        }

        public GPSData(float latitude, float longitude, float speed)
        {
            Latitude = latitude;
            Longitude = longitude;
            Speed = speed;
        }
    }
}
