/*
 * Handler whose two callbacks do nothing; TCPProxy uses it by default.
 */
namespace AsyncSocket4.Proxy
{
	public class DefaultProxyConnectionHandler : IProxyConnectionHandler
	{
		public void OnReceiveData(byte[] data)
		{
		}

		public void OnSendData(byte[] data)
		{
		}
	}
}
