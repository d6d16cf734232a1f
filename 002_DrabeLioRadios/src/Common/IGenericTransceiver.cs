using System;
using DrabeLio.Core.ApplicationModels.Objects;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Models.Config;

namespace DrabeLio.Radios.Common
{
    /// <summary>
    /// Represents a base object of a Radio Transceiver.
    /// </summary>
    public interface IGenericTransceiver : IDisposable
    {
        /// <summary>
        /// Raised when the transceiver's connection comes up or goes down.
        /// </summary>
        event TransceiverConnectionChangeHandler TransceiverConnected;
        event TransceiverConnectionChangeHandler TransceiverDisconnected;

        /// <summary>
        /// Returns true/false depending on if the radio is open and communicating.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the radio ID of the device connected.
        /// </summary>
        IGenericRadioId RadioId { get; }

        /// <summary>
        /// Gets the serial number of the device connected.
        /// </summary>
        string RadioSerialNumber { get; }

        /// <summary>
        /// Gets the model identification of the device connected.
        /// </summary>
        string RadioModel { get; }

        /// <summary>
        /// Gets the firmware version of the device connected.
        /// </summary>
        FirmwareVersion RadioVersion { get; }

        /// <summary>
        /// Requests the radio to cancel the current operation.
        /// </summary>
        /// <returns></returns>
        bool CancelCurrentCommand();

        /// <summary>
        /// Requests the radio to reboot.
        /// </summary>
        /// <returns></returns>
        bool RebootRadio();

        /// <summary>
        /// Loads the transceiver's state; implementations define what is read.
        /// </summary>
        void Load();
    }
}
