/*
 * Declares non-generic access to a radio's display: a refresh request, its text lines or an
 * untyped display object, the menu state and a DisplayUpdated event.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Common.RadioFeatures
{
    /// <summary>
    /// Represents a non-generic interface to IGenericDisplayEnabledRadio.
    /// </summary>
    public interface IDisplayEnabledRadio
    {
        event DisplayUpdatedHandler DisplayUpdated;

        bool IsMenuOpen { get; }

        bool RefreshDisplay();
        string[] GetDisplayLines();

        object GetDisplay();

        void ReloadDisplaySession();
    }
}
