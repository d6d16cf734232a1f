/*
 * Carries a GPS position reply that also names the digital unit that sent it and a status ID. The
 * position goes to the base packet, and the source type is always set to Unit.
 */
using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Gps_DigitalResponsePacket : Gps_ResponsePacket
    {
        /// <summary>
        /// Copies position flag, latitude, longitude and speed from an already parsed base reply,
        /// so a plain GPS reply can be wrapped with its digital sender and status.
        /// </summary>
        public Gps_DigitalResponsePacket(int sourceId, int statusId, Gps_ResponsePacket baseResponse)
            : this(sourceId, statusId, baseResponse.HasPosition, baseResponse.Latitude, baseResponse.Longitude, baseResponse.SpeedInMph)
        {
        }
        public Gps_DigitalResponsePacket(int sourceId, int statusId, bool hasPosition, double latitude, double longitude, double speedInMph)
            : base(hasPosition, latitude, longitude, speedInMph)
        {
            this.SourceType = DigitalIdType.Unit;
            this.SourceId = sourceId;
            this.StatusId = statusId;
        }
        #region Properties
        DigitalIdType _sourceType;
        public DigitalIdType SourceType
        {
            get { return _sourceType; }
            private set { _sourceType = value; }
        }
        int _sourceId;
        public int SourceId
        {
            get { return _sourceId; }
            private set { _sourceId = value; }
        }
        int _statusId;
        public int StatusId
        {
            get { return _statusId; }
            private set { _statusId = value; }
        }
        public StatusMessageType StatusType
        {
            get
            {
                // Any ID up to and including 207 maps to DigitalUserDefined. A higher ID is parsed
                // as the enum value with that number, so 300 yields (StatusMessageType)300 even if
                // no named member has that value.
                return ((StatusId <= 207) ? StatusMessageType.DigitalUserDefined : (StatusMessageType)Enum.Parse(typeof(StatusMessageType), StatusId.ToString()));
            }
        }
        #endregion // Properties
    }
}
