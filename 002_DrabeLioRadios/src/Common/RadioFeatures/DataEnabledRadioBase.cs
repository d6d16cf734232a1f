/*
 * Gives any class deriving from it two entry points for each data operation. The first is a
 * strongly typed public method that checks its arguments and hands off to an abstract Do* hook.
 * The second is an IGenericRadioId overload that casts the id, calls the typed method and reduces
 * the raw response to a bool through DetermineIfResultIsSuccess. Subclasses implement the hooks to
 * talk to the radio, and when replies arrive they call the protected On* helpers, which raise both
 * the generic events and the typed events. No state is kept beyond the event subscriber lists.
 */
using System;

using DrabeLio.Radios.Common.Models;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    ///   This is the base class for any radio that has data connectivity. 
    ///   I.e. a radio that can send and receive text/status messages as well as return information about the hardware of a radio.
    /// </summary>
    /// <remarks>
    ///   <para>Most Kenwood digital mobiles and digital portables implement a baseclass that extends this one.</para>
    /// </remarks>
    public abstract class DataEnabledRadioBase<TRadioIdType, TStatusMessageObjectType, TModelInfoObjectType, TCommandResponseType> :
        IGenericDataEnabledRadio<TRadioIdType, TStatusMessageObjectType, TModelInfoObjectType, TCommandResponseType>,
        IDataEnabledRadio
        where TRadioIdType : class, IGenericRadioId
        where TStatusMessageObjectType : class, IStatusMessage
        where TModelInfoObjectType : class
        where TCommandResponseType : struct, IConvertible
    {
		#region Delegates

		/// <summary>
		/// The typed delegates carry the subclass's own id, status and model-info types, while the
		/// Generic* events below take plainer arguments, such as a status code and a flag instead
		/// of the status object.
		/// </summary>
		public delegate void ModelInfoReceivedHandler(object sender, TRadioIdType sourceId, TModelInfoObjectType modelInfo);
	    public delegate void StatusMessageReceivedHandler(object sender, TRadioIdType sourceId, TStatusMessageObjectType statusMessage);
	    public delegate void TextMessageReceivedHandler(object sender, TRadioIdType sourceId, string message);

		#endregion /* Delegates */

        #region Events

        public event TextMessageReceivedHandler TextMessageReceived;
        public event StatusMessageReceivedHandler StatusMessageReceived;
        public event ModelInfoReceivedHandler ModelInfoReceived;

        public event GenericStatusMessageReceivedHandler GenericStatusMessageReceived;
        public event GenericTextMessageReceivedHandler GenericTextMessageReceived;
        public event TextMessageAcknowledgedHandler TextMessageAcknowledged;

        #endregion /* Events */

        #region Event Handlers

        #region Protected Helpers

        /// <summary>
        /// Raises the generic event before the typed one, so generic subscribers see each message
        /// first; each event is skipped when it has no subscribers.
        /// </summary>
        protected void OnTextMessageReceived(TRadioIdType sourceId, string message)
        {
            if (GenericTextMessageReceived != null)
                GenericTextMessageReceived(this, sourceId, message);
            if (TextMessageReceived != null)
                TextMessageReceived(this, sourceId, message);
        }

	    /// <summary>
	    /// Acknowledgements have a single event with no generic/typed pair, and success is passed
	    /// on exactly as the subclass reports it.
	    /// </summary>
	    protected void OnTextMessageAcknowleged(TRadioIdType sourceId, bool success)
        {
            if (TextMessageAcknowledged != null)
                TextMessageAcknowledged(this, sourceId, success);
        }

        /// <summary>
        /// statusMessage must not be null here, because its StatusCode and IsSystemCode are read to
        /// feed the generic event, which receives the raw code rather than the object.
        /// </summary>
        protected void OnStatusMessageReceived(TRadioIdType sourceId, TStatusMessageObjectType statusMessage)
        {
            if (GenericStatusMessageReceived != null)
                GenericStatusMessageReceived(this, sourceId, statusMessage.StatusCode, statusMessage.IsSystemCode);
            if (StatusMessageReceived != null)
                StatusMessageReceived(this, sourceId, statusMessage);
        }

	    protected void OnModelInfoReceived(TRadioIdType sourceId, TModelInfoObjectType modelInfo)
        {
            if (ModelInfoReceived != null)
                ModelInfoReceived(this, sourceId, modelInfo);
        }

        #endregion /* Protected Helpers */

        #endregion /* Event Handlers */

        #region Methods

        /// <summary>
        /// Per-radio hooks; each returns the raw protocol response, which the typed public methods
        /// hand back unchanged.
        /// </summary>
        protected abstract TCommandResponseType DoSendStatusMessage(TRadioIdType targetId, TStatusMessageObjectType statusMessage);
        protected abstract TCommandResponseType DoRequestStatusMessage(TRadioIdType targetId);
        protected abstract TCommandResponseType DoSendTextMessage(TRadioIdType targetId, string message);
        protected abstract TCommandResponseType DoRequestModelInfo(TRadioIdType targetId);

        /// <summary>
        /// Maps a raw response to pass/fail; only the IGenericRadioId overloads below use it.
        /// </summary>
        protected abstract bool DetermineIfResultIsSuccess(TCommandResponseType response);
        /// <summary>
        /// Lets the int-based SendStatusMessage build the typed status object; if it returns null,
        /// the typed SendStatusMessage throws ArgumentNullException.
        /// </summary>
        protected abstract TStatusMessageObjectType CreateStatusMessageFromCode(int statusCode);

        public TCommandResponseType SendStatusMessage(TRadioIdType targetId, TStatusMessageObjectType statusMessage)
        {
            if (statusMessage == null)
                throw new ArgumentNullException("statusMessage");
            return DoSendStatusMessage(targetId, statusMessage);
        }

        public TCommandResponseType RequestStatusMessage(TRadioIdType targetId)
        {
            return DoRequestStatusMessage(targetId);
        }

        public TCommandResponseType SendTextMessage(TRadioIdType targetId, string message)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            return DoSendTextMessage(targetId, message);
        }

        public TCommandResponseType RequestModelInfo(TRadioIdType targetId)
        {
            return DoRequestModelInfo(targetId);
        }

        #endregion /* Methods */

        /// <summary>
        /// The as cast yields null when targetId is not a TRadioIdType, and that null is what
        /// reaches the Do* hook, since the id itself is never checked.
        /// </summary>
        public bool RequestModelInfo(IGenericRadioId targetId)
        {
            return DetermineIfResultIsSuccess(RequestModelInfo(targetId as TRadioIdType));
        }

        public bool RequestStatusMessage(IGenericRadioId targetId)
        {
            return DetermineIfResultIsSuccess(RequestStatusMessage(targetId as TRadioIdType));
        }

        public bool SendStatusMessage(IGenericRadioId targetId, int statusCode)
        {
            // Example: SendStatusMessage(id, 5) builds a status object from code 5, sends it
            // through the typed path and returns true only if DetermineIfResultIsSuccess accepts
            // the response.
            return DetermineIfResultIsSuccess(SendStatusMessage(targetId as TRadioIdType, CreateStatusMessageFromCode(statusCode)));
        }

        public bool SendTextMessage(IGenericRadioId targetId, string message)
        {
            return DetermineIfResultIsSuccess(SendTextMessage(targetId as TRadioIdType, message));
        }

        /// <summary>
        /// A virtual no-op by default; subclasses that have a data session to rebuild override it.
        /// </summary>
        public virtual void ReloadDataSession()
        {
            // Do nothing...
        }
    } /* class DataEnabledRadioBase */
} /* namespace DrabeLio.Radios.Common.RadioFeatures */
