/*
 * Declares what a radio can do, one interface per capability: voice calls, remote commands sent to
 * other units, data messages, display, GPS, status reports and its own state. Each generic
 * interface extends a plain one and adds the same commands a second time, using the radio's id
 * type and a response type. These additions either hide the bool member with new or stand beside
 * it as overloads. The generic events use handler types that are nested in the matching base
 * classes, so each event's signature follows those classes' type arguments.
 */
using System;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    // The radio-neutral feature interfaces: the bool forms for generic callers, the generic forms
    // with the radio's own id and response types. The base classes beside this file implement both.

    public delegate void RadioStateChangeHandler(object sender, bool state);
    public delegate void TextMessageAcknowledgedHandler(object sender, IGenericRadioId sourceId, bool success);

    public interface IVoiceEnabledRadio
    {
        event SoundStateChangedHandler SoundStateChanged;
        event GenericCallerIdChangedHandler GenericCallerIdChanged;
        SoundState State { get; }
        void StopListeningToCall();
        bool KeyRadio();
        bool DeKeyRadio();
        bool StartDefaultCall();
        bool StartResponseCall();
        bool StartSelectiveCall(IGenericRadioId radioId);
        void ReloadVoiceSession();
    }

    /// <summary>
    /// TCommandResponseType must be a non-nullable value type implementing IConvertible, as an enum
    /// is, so that TCommandResponseType? can be written as a return type.
    /// </summary>
    public interface IGenericVoiceEnabledRadio<TRadioIdType, TCommandResponseType> : IVoiceEnabledRadio
        where TRadioIdType : class, IGenericRadioId
        where TCommandResponseType : struct, IConvertible
    {
        event VoiceEnabledRadioBase<TRadioIdType, TCommandResponseType>.CallerIdChangedHandler CallerIdChanged;
        /// <summary>
        /// Here new hides the bool member, which differs only in return type. Since one class
        /// cannot have two such methods, an implementation must provide one of the two as an
        /// explicit interface member. The nullable return lets a voice command report no response.
        /// </summary>
        new TCommandResponseType? KeyRadio();
        new TCommandResponseType? DeKeyRadio();
        new TCommandResponseType? StartDefaultCall();
        new TCommandResponseType? StartResponseCall();
        /// <summary>
        /// This member has no new, because TRadioIdType is a different parameter type from
        /// IGenericRadioId. That makes it an overload, so both signatures can be public on one
        /// class.
        /// </summary>
        TCommandResponseType? StartSelectiveCall(TRadioIdType radioId);
    }

    public interface IRemoteEnabledRadio
    {
        bool Alert(IGenericRadioId targetId);
        bool Monitor(IGenericRadioId targetId);
        bool Monitor(IGenericRadioId targetId, bool silent, int timeoutInSeconds);
        bool Revive(IGenericRadioId targetId);
        bool Stun(IGenericRadioId targetId);
        bool Stun(IGenericRadioId targetId, bool txOnly);
        bool GetRemoteRadioStatus(IGenericRadioId targetId);
        void ReloadRemoteSession();
    }

    public interface IGenericRemoteEnabledRadio<TRadioIdType, TCommandResponseType> : IRemoteEnabledRadio
        where TRadioIdType : class, IGenericRadioId
        where TCommandResponseType : struct, IConvertible
    {
        /// <summary>
        /// These are overloads of the plain members, with a different parameter type. Unlike the
        /// voice forms, they return a non-nullable response, so every call must produce a value.
        /// </summary>
        TCommandResponseType Alert(TRadioIdType targetId);
        TCommandResponseType Monitor(TRadioIdType targetId);
        TCommandResponseType Monitor(TRadioIdType targetId, bool silent, int timeoutInSeconds);
        TCommandResponseType Revive(TRadioIdType targetId);
        TCommandResponseType Stun(TRadioIdType targetId);
        TCommandResponseType Stun(TRadioIdType targetId, bool txOnly);
        TCommandResponseType GetRemoteRadioStatus(TRadioIdType targetId);
    }

    /// <summary>
    /// The status message type must implement IStatusMessage, while the model info type may be any
    /// class.
    /// </summary>
    public interface IGenericDataEnabledRadio<TRadioIdType, TStatusMessageObjectType, TModelInfoObjectType, TCommandResponseType> : IDataEnabledRadio
        where TRadioIdType : class, IGenericRadioId
        where TStatusMessageObjectType : class, IStatusMessage
        where TModelInfoObjectType : class
        where TCommandResponseType : struct, IConvertible
    {
        event DataEnabledRadioBase<TRadioIdType, TStatusMessageObjectType, TModelInfoObjectType, TCommandResponseType>.TextMessageReceivedHandler TextMessageReceived;
        event DataEnabledRadioBase<TRadioIdType, TStatusMessageObjectType, TModelInfoObjectType, TCommandResponseType>.StatusMessageReceivedHandler StatusMessageReceived;
        event DataEnabledRadioBase<TRadioIdType, TStatusMessageObjectType, TModelInfoObjectType, TCommandResponseType>.ModelInfoReceivedHandler ModelInfoReceived;
        TCommandResponseType SendStatusMessage(TRadioIdType targetId, TStatusMessageObjectType statusMessage);
        TCommandResponseType RequestStatusMessage(TRadioIdType targetId);
        TCommandResponseType SendTextMessage(TRadioIdType targetId, string message);
        TCommandResponseType RequestModelInfo(TRadioIdType targetId);
    }

    public interface IGenericDisplayEnabledRadio<TDisplayObjectType> : IDisplayEnabledRadio
        where TDisplayObjectType : class
    {
        /// <summary>
        /// Gives the radio's display in the radio's own object type.
        /// </summary>
        TDisplayObjectType DisplayObject { get; }
    }

    public interface IGpsEnabledRadio
    {
        event GpsdataReceivedHandler GpsDataReceived;
        bool RequestGpsUpdate(IGenericRadioId targetId);
        bool RequestAutoGpsUpdates(IGenericRadioId targetId);
        bool CancelAutoGpsUpdates(IGenericRadioId targetId);
        bool SetAutoUpdateInterval(IGenericRadioId targetId, int onlineInterval, int offlineInterval, int timeOffset);
        void ReloadGpsSession();
    }

    public interface IGenericGpsEnabledRadio<TRadioIdType, TCommandResponseType> : IGpsEnabledRadio
        where TRadioIdType : class, IGenericRadioId
        where TCommandResponseType : struct, IConvertible
    {
        TCommandResponseType RequestGpsUpdate(TRadioIdType targetId);
        TCommandResponseType RequestAutoGpsUpdates(TRadioIdType targetId);
        TCommandResponseType CancelAutoGpsUpdates(TRadioIdType targetId);
        TCommandResponseType SetAutoUpdateInterval(TRadioIdType targetId, int onlineInterval, int offlineInterval, int timeOffset);
    }

    public interface IStatusEnabledRadio
    {
        event GenericStatusChangeReceivedHandler GenericEmergencyStatusReceived;
        event GenericStatusChangeReceivedHandler GenericRadioOnlineChanged;
        void ReloadStatusSession();
    }

    /// <summary>
    /// This interface leaves the class constraint off TRadioIdType, which the other generic
    /// interfaces put on it. So a value type that implements IGenericRadioId satisfies it as well.
    /// </summary>
    public interface IGenericStatusEnabledRadio<TRadioIdType, TStatusMessageObjectType, TCommandResponseType> : IStatusEnabledRadio
        where TRadioIdType : IGenericRadioId
        where TStatusMessageObjectType : class
        where TCommandResponseType : struct, IConvertible
    {
        /// <summary>
        /// These events have names different from the plain interface's Generic... events, so
        /// nothing is hidden and both pairs stay on an implementing class.
        /// </summary>
        event StatusEnabledRadioBase<TRadioIdType, TStatusMessageObjectType, TCommandResponseType>.EmergencyStatusReceivedHandler EmergencyStatusReceived;
        event StatusEnabledRadioBase<TRadioIdType, TStatusMessageObjectType, TCommandResponseType>.RadioOnlineChangedHandler RadioOnlineChanged;
    }

    /// <summary>
    /// Pairs each Is... flag with an event of the same subject. Each event uses
    /// RadioStateChangeHandler, whose bool argument is named state.
    /// </summary>
    public interface IStateEnabledRadio
    {
        event RadioStateChangeHandler EmergencyStatusChange;
        event RadioStateChangeHandler AlertStatusChange;
        event RadioStateChangeHandler StunStatusChange;
        event RadioStateChangeHandler ScanStatusChange;
        event RadioStateChangeHandler MonitorStatusChange;
        bool IsEmergency { get; }
        bool IsAlerted { get; }
        bool IsStunned { get; }
        bool IsScanning { get; }
        bool IsMonitoring { get; }
        RadioPowerLevel PowerLevel { get; }
        void ReloadStateSession();
    }
}
