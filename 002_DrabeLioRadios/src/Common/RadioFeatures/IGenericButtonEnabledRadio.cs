using System;
using DrabeLio.Radios.Common.Models.Config;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    /// Represents an object that supports remote button access.
    /// Provides keypress access and periodic status monitoring.
    /// </summary>
    /// <typeparam name="TKeyCodeType"></typeparam>
    /// <typeparam name="TKeyStateType"></typeparam>
    /// <typeparam name="TCommandResponseType"></typeparam>
    public interface IGenericButtonEnabledRadio<TKeyCodeType, TKeyStateType, TCommandResponseType> : IButtonEnabledRadio
        where TKeyCodeType : struct, IConvertible
        where TKeyStateType : struct, IConvertible
        where TCommandResponseType : struct, IConvertible
    {
        /// <summary>
        /// The handler type is nested in ButtonEnabledRadioBase with the same type arguments, so it
        /// changes with this interface's generic parameters.
        /// </summary>
        event ButtonEnabledRadioBase<TKeyCodeType, TKeyStateType, TCommandResponseType>.ButtonStateChangedHandler ButtonStateChanged;

        /// <summary>
        /// Sets a state for a radio key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        TCommandResponseType SetButtonState(TKeyCodeType key, TKeyStateType state);
    }
}
