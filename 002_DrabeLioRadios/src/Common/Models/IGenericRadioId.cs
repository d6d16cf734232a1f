using System.Linq;

namespace DrabeLio.Radios.Common.Models
{
    /// <summary>
    /// Represents the identification of a radio in numeric code.
    /// </summary>
    public interface IGenericRadioId
    {
        /// <summary>
        /// The radio's analog MDC ID configured from the radio.
        /// </summary>
        string AnalogID { get; set; }

        /// <summary>
        /// A friendly representation of the AnalogId assigned to this instance.
        /// </summary>
        string FriendlyAnalogID { get; }

        /// <summary>
        /// The radio's digital ID configured from the radio.
        /// </summary>
        string DigitalID { get; set; }

        /// <summary>
        /// A friendly representation of the DigitalId assigned to this instance.
        /// </summary>
        string FriendlyDigitalID { get; }
    }
}
