using DrabeLio.Radios.Common.Models.Config;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    /// Represents a non-generic interface for IGenericButtonEnabledRadio.
    /// </summary>
    public interface IButtonEnabledRadio
    {
        /// <summary>
        /// Gets a list of available button names.
        /// </summary>
        /// <returns></returns>
        string[] GetKeys();

        /// <summary>
        /// Presses a button, given a button name.
        /// </summary>
        /// <param name="buttonId"></param>
        /// <returns></returns>
        bool PressButton(string buttonId);

        /// <summary>
        /// Resends all button state calls to reinitialize button listening.
        /// </summary>
        void ReloadButtonSession();
    }
}
