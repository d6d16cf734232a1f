/*
 * Distinguishes conventional from trunking operation, each value stored as the code of a digit
 * character.
 */
namespace DrabeLio.Radios.Common.DataTypes
{
    public enum SystemMode
    {
        Conventional = (int)'0',

        Trunking = (int)'1'
    }
}
