/*
 * Callback passed the CalviriaMobileCallManager whose call information changed.
 */
namespace Calviria.Mobile
{
    public delegate void CallInfoChanged(CalviriaMobileCallManager manager);
}
