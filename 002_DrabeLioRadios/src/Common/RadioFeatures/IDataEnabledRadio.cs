using System.Linq;
using DrabeLio.Radios.Common.Models;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    /// Represents a non-generic interface for IGenericDataEnabledRadio.
    /// </summary>
    public interface IDataEnabledRadio
    {
        /// <summary>
        /// Occurs when a status message was received from a source id.
        /// </summary>
        event GenericStatusMessageReceivedHandler GenericStatusMessageReceived;
        /// <summary>
        /// Occurs when a text message was received.
        /// </summary>
        event GenericTextMessageReceivedHandler GenericTextMessageReceived;
        /// <summary>
        /// Occurs when a text message was successfully acknowledged.
        /// </summary>
        event TextMessageAcknowledgedHandler TextMessageAcknowledged;

        /// <summary>
        /// Each request targets one radio id and returns a bool result.
        /// </summary>
        bool RequestModelInfo(IGenericRadioId targetId);

        bool RequestStatusMessage(IGenericRadioId targetId);

        bool SendStatusMessage(IGenericRadioId targetId, int statusCode);

        /// <summary>
        /// Sends a text message to the given radio id.
        /// </summary>
        bool SendTextMessage(IGenericRadioId targetId, string message);

        /// <summary>
        /// Reinitializes the data session.
        /// </summary>
        void ReloadDataSession();
    }
}
