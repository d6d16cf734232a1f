/*
 * Factory interface that creates a receive-only mobile socket for a given port.
 */
namespace Calviria.Mobile
{
    public interface ICalviriaMobileRxOnlySocketFactory
    {
        IReceiveOnlyMobileSocket CreateSocket(int port);
    }
}
