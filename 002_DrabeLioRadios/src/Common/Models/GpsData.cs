namespace DrabeLio.Radios.Common.Models
{
    /* A generic class that defines the geolocation of a radio. 
     */
    public class GpsData
    {
        #region Default Constructor (Inherited)
        /// <summary>
        /// Stores the values as given and does no range checks. Latitude and Longitude mean nothing
        /// when hasPosition is false.
        /// </summary>
        public GpsData(IGenericRadioId sourceId, bool hasPosition, double latitude, double longitude, double speedInMph)
        {
            SourceId = sourceId;
            HasPosition = hasPosition;
            Latitude = latitude;
            Longitude = longitude;
            SpeedInMph = speedInMph;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Uses the generic radio ID, so position data can come from any radio type.
        /// </summary>
        public IGenericRadioId SourceId
        {
            get;
            private set;
        }
        /* Whether or not there is a valid GPS position in this package.
         * Because some GPS fixes are not yet acquired, the location may not be valid. */
        public bool HasPosition
        {
            get;
            private set;
        }
        /* The GPS latitude.
         */
        public double Latitude
        {
            get;
            private set;
        }
        /* The GPS longitude.
         */
        public double Longitude
        {
            get;
            private set;
        }
        /* The GPS speed, in miles per hour.
         */
        public double SpeedInMph
        {
            get;
            private set;
        }
        #endregion
    }
}
