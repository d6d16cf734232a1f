using MiscUtil;
using MiscUtil.IO;
using System;
using System.Globalization;
using System.Text;

namespace Calviria.Services.LocationProtocol
{

    #region GPSData class
    public class GPSData
    {
        private bool   _gpsAvailable;
        private DateTime _gpsDate;
        private CardinalDir _latDir;

        private double _latitude;
        private double _longitude;
        private double _speedMph;
        private ushort _azimuth;

        public bool GPSAvailable
        {
            get { return _gpsAvailable; }
            set { _gpsAvailable = value; }
        }
        public System.DateTime Date
        {
            get { return _gpsDate; }
            set { _gpsDate = value; }
        }
        /// <summary>Cardinal Direction of Latitude &amp; Longitude (Combined here, for simplicity)</summary>
        public CardinalDir Direction
        {
            get { return _latDir; }
            set { _latDir = value; }
        }
        /// <summary>Latitude Coordinate in signed decimal degrees</summary>
        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }
        /// <summary>Longitude Coordinate in signed decimal degrees</summary>
        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }
        /// <summary>Speed in Mph (Same as a car's speedometer)</summary>
        public double SpeedMph
        {
            get { return _speedMph; }
            set { _speedMph = value; }
        }
        /// <summary>Azimuth in degrees</summary>
        public ushort Azimuth
        {
            get { return _azimuth; }
            set { _azimuth = value; }
        }

        /// <summary>
        /// Each value is the ASCII code of its letter, so a raw byte casts straight to a member.
        /// </summary>
        public enum CardinalDir : byte
        {
            North = (byte)'N',
            South = (byte)'S',
            East = (byte)'E',
            West = (byte)'W',
        }

        #region Serializer class
        public class Serializer
        {
            /// <summary>Reads a latitude in the format "dd mm.mmmm"</summary>
            private double ReadLatitude(EndianBinaryReader reader)
            {
                byte d = DigitUtil.ReadDigitsAsByte(reader, 2);
                double m_mmmm = DigitUtil.ReadDigitsAsDouble(reader, 7);
                // With 45 degrees and 30.0 minutes the result is 45 + 30.0/60 = 45.5.
                return d + (m_mmmm/60);
            }
            /// <summary>Reads a longitude in the format "ddd mm.mmmm"</summary>
            private double ReadLongitude(EndianBinaryReader reader)
            {
                byte d = DigitUtil.ReadDigitsAsByte(reader, 3);
                double m_mmmm = DigitUtil.ReadDigitsAsDouble(reader, 7);
                return d + (m_mmmm / 60);
            }
            /// <summary>Converts speed in knots to speed in miles per hour</summary>
            private double KnotsToMph(double knots) { return knots * 1.151; }

            /// <summary>Writes the fields in the order Unserialize reads them</summary>
            public void Serialize(EndianBinaryWriter writer, GPSData gps)
            {
                var text = (gps.GPSAvailable ? "A" : "V") + gps.Date.ToString("HHmmssddMMyy", CultureInfo.InvariantCulture)
                    + (gps.Latitude < 0 ? "S" : "N") + WriteDegrees(Math.Abs(gps.Latitude), "00")
                    + (gps.Longitude < 0 ? "W" : "E") + WriteDegrees(Math.Abs(gps.Longitude), "000")
                    + Math.Round(gps.SpeedMph / 1.151).ToString("000", CultureInfo.InvariantCulture) + gps.Azimuth.ToString("000");
                writer.Write(Encoding.ASCII.GetBytes(text));
            }

            private string WriteDegrees(double value, string degreeFormat)
            {
                var degrees = Math.Floor(value);
                return degrees.ToString(degreeFormat, CultureInfo.InvariantCulture) + ((value - degrees) * 60).ToString("00.0000", CultureInfo.InvariantCulture);
            }

            /// <summary>Unserializes raw data according to Calviria's protocol</summary>
            public GPSData Unserialize(EndianBinaryReader reader)
            {
                // The fields are read in wire order from one stream, so reordering these reads
                // misaligns every later field.
                bool gps_available = (reader.ReadByte() == 'A');
                byte hour = DigitUtil.ReadDigitsAsByte(reader, 2);
                byte minute = DigitUtil.ReadDigitsAsByte(reader, 2);
                byte second = DigitUtil.ReadDigitsAsByte(reader, 2);
                byte day = DigitUtil.ReadDigitsAsByte(reader, 2);
                byte month = DigitUtil.ReadDigitsAsByte(reader, 2);
                byte year = DigitUtil.ReadDigitsAsByte(reader, 2);
                // DateTime throws ArgumentOutOfRangeException for a month or day of 00 or
                // for out-of-range fields, and the two-digit year is taken as being in the 2000s.
                DateTime gps_date = new DateTime(2000 + year, month, day, hour, minute, second);
                // The cast does not check the byte, so any value is accepted.
                CardinalDir dir = (CardinalDir)reader.ReadByte();
                double latitude  = ReadLatitude(reader);
                // The South test must run before the longitude letter is merged into dir at 109,
                // because after that dir no longer equals South.
                if (dir == CardinalDir.South)
                    latitude = -latitude;
                CardinalDir lon_dir = (CardinalDir)reader.ReadByte();
                dir = (CardinalDir)((byte)dir | (byte)lon_dir);
                // Read longitude & convert it into the [-180,180] scale
                double lon = ReadLongitude(reader);
                // Only 'W' negates, and any other letter leaves the longitude positive.
                if (lon_dir == CardinalDir.West)
                    lon = -lon;
                double speed_knots = DigitUtil.ReadDigitsAsDouble(reader, 3);
                // Speed in knots ("1 knot = 1 nautical mile/hour")
                double speed_mph = KnotsToMph(speed_knots);
                ushort azimuth = DigitUtil.ReadDigitsAsUShort(reader, 3);
                return new GPSData()
                {
                    GPSAvailable = gps_available,
                    Date         = gps_date,
                    Direction    = dir,
                    Latitude     = latitude,
                    Longitude    = lon,
                    SpeedMph     = speed_mph,
                    Azimuth      = azimuth,
                };
            }
        }
        #endregion Serializer
    }
    #endregion
}
