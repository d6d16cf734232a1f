using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Common.RadioFeatures;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    /// A radio whose keys can be set; raises ButtonStateChanged when the radio reports a key.
    /// </summary>
    public abstract class ButtonEnabledRadioBase<TKeyCodeType, TKeyStateType, TCommandResponseType> : IGenericButtonEnabledRadio<TKeyCodeType, TKeyStateType, TCommandResponseType>
        where TKeyCodeType : struct, System.IConvertible
        where TKeyStateType : struct, System.IConvertible
        where TCommandResponseType : struct, System.IConvertible
    {
        public delegate void ButtonStateChangedHandler(object sender, TKeyCodeType key, TCommandResponseType state);

        public event ButtonStateChangedHandler ButtonStateChanged;

        protected void OnButtonStateChanged(TKeyCodeType key, TCommandResponseType state)
        {
            if (ButtonStateChanged != null)
                ButtonStateChanged(this, key, state);
        }

        public TCommandResponseType SetButtonState(TKeyCodeType key, TKeyStateType state)
        {
            return DoSetButtonState(key, state);
        }

        protected abstract TCommandResponseType DoSetButtonState(TKeyCodeType key, TKeyStateType state);
        public abstract string[] GetKeys();
        public abstract bool PressButton(string buttonId);
        public virtual void ReloadButtonSession() { }
    }

    #region Delegates

    /// <summary>
    /// Defines the signatures to the GenericCallerIdChanged event handler.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="fromRadioId"></param>
    /// <param name="toRadioId"></param>
    /// <param name="type"></param>
    /// <param name="isActivated"></param>
    /// <param name="isIncoming"></param>
    public delegate void GenericCallerIdChangedHandler(object sender, IGenericRadioId fromRadioId, IGenericRadioId toRadioId, CallType type, bool isActivated, bool isIncoming);

    /// <summary>
    /// Defines the signatures to the GenericStatusMessageReceived event handler.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="sourceId"></param>
    /// <param name="statusCode"></param>
    /// <param name="isSystem"></param>
    public delegate void GenericStatusMessageReceivedHandler(object sender, IGenericRadioId sourceId, int statusCode, bool isSystem);

    /// <summary>
    /// Defines the signatures to the GenericStatusChangeReceived event handler.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="sourceId"></param>
    /// <param name="state"></param>
    public delegate void GenericStatusChangeReceivedHandler(object sender, IGenericRadioId sourceId, bool state);

    /// <summary>
    /// Defines the signatures to the GenericTextMessageReceived event handler.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="sourceId"></param>
    /// <param name="message"></param>
    public delegate void GenericTextMessageReceivedHandler(object sender, IGenericRadioId sourceId, string message);

    /// <summary>
    /// Defines the signatures to the GpsDataReceived event handler.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="gpsdata"></param>
    public delegate void GpsdataReceivedHandler(object sender, GpsData gpsdata);

    /// <summary>
    /// Defines the signatures to the ChannelChanged event handler.
    /// </summary>
    /// <param name="sender"></param>
    public delegate void ChannelChangedHandler(object sender);

    /// <summary>
    /// Defines the signatures to the DisplayUpdated event handler.
    /// </summary>
    /// <param name="sender"></param>
    public delegate void DisplayUpdatedHandler(object sender);

    #endregion
}
