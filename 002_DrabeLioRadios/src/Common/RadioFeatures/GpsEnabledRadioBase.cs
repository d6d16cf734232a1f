/*
 * Gives radios a common GPS command surface by forwarding each public typed method to a protected
 * abstract Do method that a subclass implements. The non-generic IGpsEnabledRadio methods cast the
 * plain id to TRadioIdType with as, so an id of another type arrives as null, then call the typed
 * method and turn its response into a bool through DetermineIfResultIsSuccess. Subclasses raise
 * GpsDataReceived through OnGpsDataReceived when position data arrives.
 */
using System;

using DrabeLio.Radios.Common.Models;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    public abstract class GpsEnabledRadioBase<TRadioIdType, TCommandResponseType> :
        IGenericGpsEnabledRadio<TRadioIdType, TCommandResponseType>, IGpsEnabledRadio
        where TRadioIdType : class, IGenericRadioId
        where TCommandResponseType : struct, IConvertible
    {
        #region Public Events
        public event GpsdataReceivedHandler GpsDataReceived;

        protected void OnGpsDataReceived(GpsData gpsData)
        {
            if (GpsDataReceived != null)
                GpsDataReceived(this, gpsData);
        }
        #endregion

        #region Public Methods
        public TCommandResponseType RequestGpsUpdate(TRadioIdType targetId)
        {
            return DoRequestGpsUpdate(targetId);
        }
        public TCommandResponseType RequestAutoGpsUpdates(TRadioIdType targetId)
        {
            return DoRequestAutoGpsUpdates(targetId);
        }
        public TCommandResponseType CancelAutoGpsUpdates(TRadioIdType targetId)
        {
            return DoCancelAutoGpsUpdates(targetId);
        }
        public TCommandResponseType SetAutoUpdateInterval(TRadioIdType targetId, int onlineInterval, int offlineInterval, int timeOffset)
        {
            return DoSetAutoUpdateInterval(targetId, onlineInterval, offlineInterval, timeOffset);
        }
        #endregion

        #region Abstract Methods
        protected abstract TCommandResponseType DoRequestGpsUpdate(TRadioIdType targetId);
        protected abstract TCommandResponseType DoRequestAutoGpsUpdates(TRadioIdType targetId);
        protected abstract TCommandResponseType DoCancelAutoGpsUpdates(TRadioIdType targetId);
        protected abstract TCommandResponseType DoSetAutoUpdateInterval(TRadioIdType targetId, int onlineInterval, int offlineInterval, int timeOffset);
        protected abstract bool DetermineIfResultIsSuccess(TCommandResponseType response);
        #endregion

        #region IGpsEnabledRadio Methods
        public bool RequestGpsUpdate(IGenericRadioId targetId)
        {
            // Overload resolution picks the typed method here, because TRadioIdType is more
            // specific than IGenericRadioId.
            return DetermineIfResultIsSuccess(RequestGpsUpdate(targetId as TRadioIdType));
        }
        public bool RequestAutoGpsUpdates(IGenericRadioId targetId)
        {
            return DetermineIfResultIsSuccess(RequestAutoGpsUpdates(targetId as TRadioIdType));
        }
        public bool CancelAutoGpsUpdates(IGenericRadioId targetId)
        {
            return DetermineIfResultIsSuccess(CancelAutoGpsUpdates(targetId as TRadioIdType));
        }
        /// <summary>
        /// Implemented explicitly, so this bool form is reachable only through an IGpsEnabledRadio
        /// reference.
        /// </summary>
        bool IGpsEnabledRadio.SetAutoUpdateInterval(IGenericRadioId targetId, int onlineInterval, int offlineInterval, int timeOffset)
        {
            return DetermineIfResultIsSuccess(SetAutoUpdateInterval(targetId as TRadioIdType, onlineInterval, offlineInterval, timeOffset));
        }
        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void ReloadGpsSession()
        {
        }
        #endregion
    }
}
