using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WCF_IPProxyService
{
    /// <summary>
    /// Which repeater slot this gateway's relays forward to loopback; stored by name in
    /// proxy_settings.txt.
    /// </summary>
    public enum CalviriaProxySlot
    {
        Slot1,
        Slot2,
    }

    /// <summary>
    /// The proxy service's contract: the gateway (011 IpProxyServiceController) calls it on 010.
    /// </summary>
    [ServiceContract]
    public interface IProxyService
    {
        [OperationContract]
        void DisableAllProxies();

        [OperationContract]
        void ConfigureCalviriaProxy(CalviriaProxySlot slot, IPAddress repeaterIp, IPAddress secondGWIp);
    }

    /// <summary>
    /// Where the service listens, for both ends: TCP on loopback only (Mono has no named-pipe
    /// client channel).
    /// </summary>
    public static class ProxyServiceEndpoint
    {
        public const string Address = "net.tcp://127.0.0.1:48510/TurboVUiProxyService";

        public static Binding CreateBinding()
        {
            return new NetTcpBinding(SecurityMode.None);
        }
    }
}
