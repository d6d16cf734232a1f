/*
 * Factory interface that creates a repeater service socket for a given port.
 */
namespace Calviria.Repeater
{
    public interface IHSTRPSocketFactory
    {
        ICalviriaRepeaterServiceSocket CreateSocket(int port);
    }
}
