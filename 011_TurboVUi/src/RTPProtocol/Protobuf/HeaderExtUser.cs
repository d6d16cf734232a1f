/*
 * Holds a protobuf-net serializable user record: a name, a user kind and a GPS position as fields
 * 1 to 3. The parameterless constructor supplies defaults.
 */
using ProtoBuf;

namespace RTPProtocol.Protobuf
{
    [ProtoContract]
    public class HeaderExtUser
    {
        private string name;
        /// <summary>
        /// Tag numbers 1 to 3 define the wire layout, so renumbering them breaks data already
        /// encoded.
        /// </summary>
        [ProtoMember( 1 )]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Byte-backed with implicit numbering, so PC is 1 and GroupOfDevices is 2.
        /// </summary>
        public enum UserType : byte
        {
            Radio = 0,
            PC,
            GroupOfDevices
        }
        private UserType userType;
        [ProtoMember( 2 )]
        public UserType TypeOfUser
        {
            get
            {
                return userType;
            }
            set
            {
                userType = value;
            }
        }
        private GPSData gpsLocation;
        [ProtoMember( 3 )]
        public GPSData GPSLocation
        {
            get
            {
                return gpsLocation;
            }
            set
            {
                gpsLocation = value;
            }
        }

        /// <summary>
        /// Starts with an empty name, Radio and a fresh GPSData, so GPSLocation is not null.
        /// </summary>
        public HeaderExtUser( )
            : this( "", UserType.Radio, new GPSData( ) )
        {
        }

        public HeaderExtUser( string name, UserType userType, GPSData gpsLocation )
        {
            this.Name = name;
            this.TypeOfUser = userType;
            this.GPSLocation = gpsLocation;
        }
    }
}
