using System.Runtime.Serialization;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Models.Config;

namespace DrabeLio.Radios.Common.Models
{
    /// <summary>
    /// An interface of a radio statusmessage.
    /// </summary>
    public interface IStatusMessage
    {
        /// <summary>
        /// The source id of this status message.
        /// </summary>
        [DataMember]
        IGenericRadioId SourceId { get; }

        /// <summary>
        /// The code of this status message.
        /// </summary>
        [DataMember]
        int StatusCode { get; }

        /// <summary>
        /// Returns true/false, depending if this status message represents a system code.
        /// </summary>
        [DataMember]
        bool IsSystemCode { get; }
    }
}
