using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Models.Received
{
    /*
     * This class represents a status message received from onboard a Kenwood radio.
     */
    public class StatusMessage : Common.Models.IStatusMessage
    {
        /// <summary>
        /// Rejects status codes outside the range for the status type, so a StatusMessage always
        /// holds a code in range. Digital types, found by the "Digital" prefix of the enum name,
        /// allow 1-207 and 224-229. All other types allow 10-80 and 87-99.
        /// </summary>
        public StatusMessage(KenwoodRadioId sourceId, int status_id, StatusMessageType status_type, System.DateTime timestamp)
        {
            // Validate that the status ID makes sense
            if (status_type.ToString().StartsWith("Digital"))
            {
                // For example, 215 throws because it falls in the gap 208-223.
                if (status_id < 1 || status_id > 229 || (status_id > 207 && status_id < 224))
                    throw new System.ArgumentOutOfRangeException("analog_online_status", "Status codes can only be between 10 and 80 or 87 and 99.");


            }
            else
            {
                // For example, 85 throws and 87 is accepted.
                if (status_id < 10 || status_id > 99 || (status_id > 80 && status_id < 87))
                    throw new System.ArgumentOutOfRangeException("analog_online_status", "Status codes can only be between 10 and 80 or 87 and 99.");
            }

            // Store info
            SourceId = sourceId;
            StatusCode = status_id;
            StatusType = status_type;
            Timestamp = timestamp;
            // Messages built here are never system codes. A caller must set IsSystemCode
            // afterwards if it needs one.
            IsSystemCode = false;
        }

        #region Properties
        /* The source ID for this status message.
         */
        public KenwoodRadioId SourceId
        {
            get;
            private set;
        }
        /* Whether or not this status is a system code.
        */
        public bool IsSystemCode
        {
            get;
            set;
        }
        /* Status code for this message.
         */
        public int StatusCode
        {
            get;
            private set;
        }
        /* The message's status type.
         */
        public StatusMessageType StatusType
        {
            get;
            private set;
        }
        /* Timestamp for the received status message.
         */
        public System.DateTime Timestamp
        {
            get;
            private set;
        }
        #endregion

        #region Interface Implimentations (IStatusMessage)
        /// <summary>
        /// Explicit implementation, so callers using the interface get the same SourceId as the
        /// typed property.
        /// </summary>
        DrabeLio.Radios.Common.Models.IGenericRadioId DrabeLio.Radios.Common.Models.IStatusMessage.SourceId
        {
            get { return SourceId; }
        }
        #endregion

        public override string ToString()
        {
            // Produces text such as "DigitalUnit-12", made from the enum name and the code.
            return StatusType + "-" + StatusCode;
        }
    }
}
