/*
 * Base class for radios that report emergency and online/offline status. Each change goes out
 * through two parallel events: a typed one carrying the concrete radio id type, and a generic one
 * whose handler takes the id plus a bool flag. Subclasses call the protected On... methods while
 * decoding incoming traffic. ReloadStatusSession is an empty hook that subclasses may override.
 */
using System;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    public abstract class StatusEnabledRadioBase<TRadioIdType, TStatusMessageObjectType, TCommandResponseType> : IGenericStatusEnabledRadio<TRadioIdType, TStatusMessageObjectType, TCommandResponseType>, IStatusEnabledRadio
        where TRadioIdType : Models.IGenericRadioId
        where TStatusMessageObjectType : class
        where TCommandResponseType : struct, IConvertible
    {        
        public delegate void EmergencyStatusReceivedHandler(object sender, TRadioIdType sourceId);
        public event EmergencyStatusReceivedHandler EmergencyStatusReceived;

        public delegate void RadioOnlineChangedHandler(object sender, TRadioIdType sourceId, bool state);
        public event RadioOnlineChangedHandler RadioOnlineChanged;

        /// <summary>
        /// The generic events share one handler signature, so a single subscriber can handle both
        /// emergency and online notifications.
        /// </summary>
        public event GenericStatusChangeReceivedHandler GenericEmergencyStatusReceived;        
        public event GenericStatusChangeReceivedHandler GenericRadioOnlineChanged;                

        /// <summary>
        /// Typed handlers run before generic ones, and the null checks skip events that have no
        /// subscribers. Generic subscribers always receive true for an emergency.
        /// </summary>
        protected void OnEmergencyStatusReceived(TRadioIdType sourceId)
        {
            if (EmergencyStatusReceived != null)
                EmergencyStatusReceived.Invoke(this, sourceId);
            if (GenericEmergencyStatusReceived != null)
                GenericEmergencyStatusReceived.Invoke(this, sourceId, true);
        }

        /// <summary>
        /// Forwards the same state to both typed and generic subscribers, in that order.
        /// </summary>
        protected void OnRadioOnlineChanged(TRadioIdType sourceId, bool state)
        {
            if (RadioOnlineChanged != null)
                RadioOnlineChanged.Invoke(this, sourceId, state);
            if (GenericRadioOnlineChanged != null)
                GenericRadioOnlineChanged.Invoke(this, sourceId, state);
        }

        /// <summary>
        /// Does nothing by default.
        /// </summary>
        public virtual void ReloadStatusSession()
        {
        }
    }
}
