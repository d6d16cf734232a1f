/*
 * Declares a parameterless delegate type that returns nothing.
 */
namespace TurboVUi
{
    public delegate void OnServerSettingsFoundDel();
}
