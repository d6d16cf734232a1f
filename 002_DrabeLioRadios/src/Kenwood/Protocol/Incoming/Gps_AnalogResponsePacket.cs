/*
 * Analog GPS result that adds a source fleet, source id and status number to the base position
 * data.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Gps_AnalogResponsePacket : Gps_ResponsePacket
    {
        /// <summary>
        /// Copies each position value from a base packet that has already been parsed.
        /// </summary>
        public Gps_AnalogResponsePacket(int sourceFleet, int sourceId, int statusId, Gps_ResponsePacket baseResponse)
            : this(sourceFleet, sourceId, statusId, baseResponse.HasPosition, baseResponse.Latitude, baseResponse.Longitude, baseResponse.SpeedInMph) { }

        public Gps_AnalogResponsePacket(int sourceFleet, int sourceId, int statusId, bool hasPosition, double latitude, double longitude, double speedInMph)
            : base(hasPosition, latitude, longitude, speedInMph)
        {
            SourceFleet = sourceFleet;
            SourceId = sourceId;
            StatusId = statusId;
        }

        public int SourceFleet { get; private set; }
        public int SourceId { get; private set; }
        public int StatusId { get; private set; }

        /// <summary>
        /// Numbers below 80 map to UserDefined, including the -1 the decoder gives when no status
        /// is present. Other numbers are parsed as the enum's numeric value, so 85 gives
        /// (StatusMessageType)85 even if no member has that value.
        /// </summary>
        public StatusMessageType StatusType { get { return (StatusId < 80 ? StatusMessageType.UserDefined : (StatusMessageType)System.Enum.Parse(typeof(StatusMessageType), StatusId.ToString())); } }
    }
}
