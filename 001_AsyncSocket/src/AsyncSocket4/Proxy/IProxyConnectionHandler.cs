/*
 * Declares an interface whose implementers accept byte arrays through OnReceiveData and
 * OnSendData.
 */
using System.Net.Sockets;
using ValneTia.Logging;

namespace AsyncSocket4.Proxy
{
    public interface IProxyConnectionHandler
    {
        void OnReceiveData(byte[] data);
        void OnSendData(byte[] data);
    }
}
