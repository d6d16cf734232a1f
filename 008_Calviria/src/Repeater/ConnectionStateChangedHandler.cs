/*
 * Callback passed the repeater service connection whose connection state changed.
 */
namespace Calviria.Repeater
{
    public delegate void ConnectionStateChangedHandler(ICalviriaRepeaterServiceConnection connection);
}
