using DrabeLio.Radios.Kenwood;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Common.Models;

namespace DrabeLio.Radios.Kenwood
{
    /// <summary>
    /// Holds one radio's analog fleet/unit ID and digital ID with its type. The property setters
    /// check ranges and throw GenericKenwoodException.
    /// </summary>
    public class KenwoodRadioId : IGenericRadioId
    {
        #region Public Properties
        /// <summary>
        /// Allowable values are 000 to 347 and 0000 to 4999, respectively.
        /// The first three numbers specify the fleet and the final four specify the unit.
        /// </summary>
        public string AnalogID
        {
            get {
                // Pads fleet to 3 and unit to 4 digits, so fleet 347 and unit 4999 give "3474999",
                // and an unset ID gives "0000000".
                return AnalogFleetId.ToString().PadLeft(3, '0') +
                        AnalogUnitId.ToString().PadLeft(4, '0');
            }
            set {
                string fleet = "0";
                string unit = "0";

                if (!string.IsNullOrWhiteSpace(value)) {
                    // The last four characters are the unit and the rest is the fleet, so
                    // "1004999" splits into 100 and 4999. Four or fewer characters are all unit
                    // with fleet 0. Null or whitespace sets both to 0.
                    fleet = value.Length > 4 ? value.Substring(0, value.Length - 4) : "0";
                    unit = value.Length > 4 ? value.Substring(value.Length - 4) : value;
                }

                // Fleet is assigned before unit, so if the unit is rejected the new fleet is
                // already stored. Non-digit text throws FormatException here.
                AnalogFleetId = System.Convert.ToInt32(fleet);
                AnalogUnitId = System.Convert.ToInt32(unit);
            }
        }
        /// <summary>
        /// Gets a more readable version of the analog ID. Example: 347-4999 instead of 3474999.
        /// </summary>
        public string FriendlyAnalogID
        {
            get {
                // No padding here, so fleet 100 and unit 1000 give "100-1000", and zeros give
                // "0-0".
                return string.Concat(AnalogFleetId.ToString(), "-", AnalogUnitId);
            }
        }
        /// <summary>
        /// Allowable values are G00001 to G65519 for Group IDs (18 groups) and 00001 to 65519 for Individual IDs.
        /// Specifies whether the set digital ID is a group or an individual.
        /// </summary>
        public string DigitalID
        {
            get {
                // Unit type gives "U", Group "G" and Broadcast "B". The number is padded to 5
                // digits, so group 42 gives "G00042".
                string id = "U";
                if (DigitalUnitIdType == DigitalIdType.Group)
                    id = "G";
                if (DigitalUnitIdType == DigitalIdType.Broadcast)
                    id = "B";

                id += DigitalUnitId.ToString().PadLeft(5, '0');

                return id;
            }
            set {
                // The type is set before the number because the DigitalUnitId setter validates
                // against the current type.
                if (value.StartsWith("G")) {
                    DigitalUnitIdType = DigitalIdType.Group;
                    DigitalUnitId = System.Convert.ToInt32(value.Substring(1));
                }
                else if (value.StartsWith("B")) {
                    DigitalUnitIdType = DigitalIdType.Broadcast;
                    DigitalUnitId = System.Convert.ToInt32(value.Substring(1));
                }
                else {
                    DigitalUnitIdType = DigitalIdType.Unit;
                    // A leading "U" is dropped, so "U00042" and "00042" both give 42.
                    DigitalUnitId = System.Convert.ToInt32(value.StartsWith("U") ? value.Substring(1) : value);
                }
            }
        }
        /// <summary>
        /// Gets a more readable version of the digital ID, prefixed with its group or broadcast type.
        /// </summary>
        public string FriendlyDigitalID
        {
            get {
                string ret = "";
                if (DigitalUnitIdType == DigitalIdType.Group)
                    ret += "Group ";
                else if (DigitalUnitIdType == DigitalIdType.Broadcast)
                    ret += "Broadcast ";

                // DigitalID already carries the letter prefix, so the result reads like "Group
                // G00042".
                return ret + DigitalID.ToString();
            }
        }
        /// <summary>
        /// Allowable values are 100 to 349.
        /// You cannot set this parameter to 000 if Analog Unit ID (AU) numbers are set to 0000.
        /// Specifies the fleet ID.
        /// The ID number of the channel in use must be 100 to 349 when setting this parameter.
        /// When you have set the Analog Unit ID (AU) parameter to a value other than 0000,
        /// and this parameter is set to 000, some Analog Fleet ID (FL) functions will not operate.
        /// </summary>
        public int AnalogFleetId
        {
            get { return analogFleetId; }
            set {
                // The value is stored before the check, so a rejected value stays in the field
                // after the exception. 0 is accepted.
                analogFleetId = value;
                if (value != 0 && (value < 100 || value > 349))
                    throw new GenericKenwoodException("Fleet IDs can only be between 100 and 349. Value = " + value);
            }
        }
        /// <summary>
        /// Allowable values are 1000 to 4999 and 0000.
        /// Also, if the Analog Fleet ID (FL) parameter is set to 000, 
        /// you can only set the Analog Unit ID (AU) with the remote controller.
        /// You cannot set it with your computer.
        /// Specifies the unit ID.
        /// </summary>
        public int AnalogUnitId
        {
            get { return analogUnitId; }
            set {
                // The value is stored before the check, as with the fleet. 0 is accepted.
                analogUnitId = value;
                if (value != 0 && (value < 1000 || value > 4999))
                    throw new GenericKenwoodException("Analog IDs can only be between 1000 and 4999.");
            }
        }
        /// <summary>
        /// Allowable values are 00001 to 65519 for Individual ID and G00001 to G65519
        /// for Group IDs, however the initial value for Group 1 is fixed as 65519.
        /// Eighteen channels can be set as Group IDs.
        /// Specifies the individual ID.
        /// When you set the Individual ID (UI) to G00000, it will be set to
        /// Group "65519" (initial value) and the Radio ID will be set to "65519".
        /// This setup informs all the stations you sent the message to that you are sending the call.
        /// </summary>
        public int DigitalUnitId
        {
            get { return digitalUnitId; }
            set {
                digitalUnitId = value;

                // Zero switches the type to Group, so 0 is only ever accepted as a group ID.
                if (value == 0)
                    DigitalUnitIdType = DigitalIdType.Group;

                if (DigitalUnitIdType == DigitalIdType.Group && (value < 0 || value > 65519)) {
                    throw new GenericKenwoodException("Digital Group IDs can only be between 0 and 65519.");
                }
                else if (DigitalUnitIdType != DigitalIdType.Group && (value < 1 || value > 65519)) {
                    throw new GenericKenwoodException("Digital IDs can only be between 1 and 65519. A value of " +
                            value + " was provided.");
                }
            }
        }
        /// <summary>
        /// Not standard Kenwood Parameter, global or local
        /// </summary>
        public DigitalIdType DigitalUnitIdType { get; set; }
        #endregion
        #region Private Fields
        private int analogFleetId;
        private int analogUnitId;
        private int digitalUnitId;
        #endregion
    }
}
