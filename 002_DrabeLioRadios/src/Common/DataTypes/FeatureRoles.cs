/*
 * Lists eight feature role categories; with no explicit values, System is 0 and Gps is 7.
 */
using DrabeLio.Radios.Common.RadioFeatures;

namespace DrabeLio.Radios.Common.DataTypes
{
    public enum FeatureRoles
    {
        System,
        Voice,
        Data,
        Display,
        Control,
        Statuses,
        Remote,
        Gps,
    }
}
