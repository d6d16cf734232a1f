using System.Collections.Generic;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Models.Config;
using DrabeLio.Radios.Common;

namespace DrabeLio.Radios.Common
{
    /// <summary>
    /// Represents an object capable of producing IGenericTransceiver instances.
    /// </summary>
    /// <typeparam name="TTransceiverType"></typeparam>
    public interface IGenericTransceiverFactory<TTransceiverType>
    {
        /// <summary>
        /// Builds a transceiver from the general config, its zones, and a radio-specific config
        /// object.
        /// </summary>
        TTransceiverType Create(GenericRadioConfig config, List<Zone> zones, object radioConfig);
    }
}
