/*
 * Declares one parameterless, void Refresh method for implementing types to provide.
 */
namespace DrabeLio.Radios.Common.RadioFeatures
{
    public interface IRadioFeature
    {
        void Refresh();
    }
}
