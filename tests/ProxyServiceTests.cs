/*
 * Runs the proxy service as a separate mono process and checks it two ways: through its WCF
 * control contract, and with UDP datagrams between sockets that act as repeater and gateway. Call
 * retries the control channel until the service answers. Relays resends a datagram until it
 * arrives or fifteen tries fail. Each test stops the proxy in a finally block. One test checks the
 * settings file the service writes and how it rebuilds from that file after a restart. The other
 * puts each side in its own network namespace on a linked address pair.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using WCF_IPProxyService;
using Xunit;

namespace Tests
{
    public class ProxyServiceTests
    {
        static string ProxyExe { get { return Programs.Exe("010_TurboProxyService", "TurboProxyService.exe"); } }

        static UdpClient Bind(string ip, int port)
        {
            var c = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), port));
            // With a one-second receive timeout, Receive returns null instead of blocking when
            // nothing arrives.
            c.Client.ReceiveTimeout = 1000;
            return c;
        }

        static string Receive(UdpClient c)
        {
            try
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                return Encoding.ASCII.GetString(c.Receive(ref from));
            }
            catch (SocketException) { return null; }
        }

        /// <summary>
        /// Sends until the far side answers (the relay may still be starting).
        /// </summary>
        static bool Relays(UdpClient from, string toIp, int toPort, UdpClient to, string text)
        {
            // Fifteen tries of up to one second each limit the wait to about 15 s. A datagram
            // carrying other text counts as a miss.
            for (int i = 0; i < 15; i++)
            {
                // text.Length works as the byte count because ASCII encodes one byte per
                // character.
                from.Send(Encoding.ASCII.GetBytes(text), text.Length, new IPEndPoint(IPAddress.Parse(toIp), toPort));
                if (Receive(to) == text)
                    return true;
            }
            return false;
        }

        static void Call(Action<IProxyService> call)
        {
            for (int i = 0; ; i++)
            {
                // A new factory is built on each try, because a factory whose call failed is
                // aborted, not reused.
                var factory = new ChannelFactory<IProxyService>(ProxyServiceEndpoint.CreateBinding(), new EndpointAddress(ProxyServiceEndpoint.Address));
                try
                {
                    call(factory.CreateChannel());
                    factory.Close();
                    return;
                }
                catch (Exception) when (i < 40)
                {
                    // Failures on tries 0 through 39 are retried after 250 ms, about 10 s in all.
                    // At i = 40 the filter is false and the exception reaches the test.
                    factory.Abort();
                    Thread.Sleep(250);
                }
            }
        }

        [Fact]
        public void ConfigureSavesSettingsRestartRebuildsAndDisableStopsRelaying()
        {
            string dir = Programs.NewTempDir();
            var proxy = Programs.Start("mono", ProxyExe, dir);
            using (var gateway = Bind("127.0.0.1", 40001))
            using (var repeater = Bind("127.0.0.1", 0))
            {
                try
                {
                    Call(p => p.ConfigureCalviriaProxy(CalviriaProxySlot.Slot2, IPAddress.Parse("10.77.0.2"), IPAddress.Parse("0.0.0.0")));
                    // The service writes proxy_settings.txt in its working directory, which is the
                    // temp folder it was started in.
                    string saved = File.ReadAllText(Path.Combine(dir, "proxy_settings.txt"));
                    Assert.Contains("RadioType = CalviriaRepeater", saved);
                    Assert.Contains("CalviriaSettings.CalviriaRepeaterIp = \"10.77.0.2\"", saved);
                    Assert.Contains("CalviriaSettings.slot = Slot2", saved);

                    Programs.Stop(proxy);
                    // Restarting in the same folder means the new process builds its relays from
                    // the saved file alone.
                    proxy = Programs.Start("mono", ProxyExe, dir);
                    // Rebuilt from the file: a repeater datagram reaches the gateway port once (a
                    // second gateway of 0.0.0.0 is none, so nothing loops back).
                    Assert.True(Relays(repeater, "127.0.0.1", 30001, gateway, "rrs"));
                    // This second receive must time out, which shows the datagram reached the
                    // gateway port exactly once.
                    Assert.Null(Receive(gateway));

                    Call(p => p.DisableAllProxies());
                    // After DisableAllProxies, every one of the fifteen sends must go unanswered.
                    Assert.False(Relays(repeater, "127.0.0.1", 30001, gateway, "after"));
                }
                finally
                {
                    Programs.Stop(proxy);
                }
            }
        }

        [Fact]
        public void RelaysBetweenRepeaterAndGatewayPorts()
        {
            string dir = Programs.NewTempDir();
            // The file is written before the proxy starts, so the proxy configures itself from it.
            File.WriteAllText(Path.Combine(dir, "proxy_settings.txt"),
                "RadioType = CalviriaRepeater\r\n" +
                "CalviriaSettings.CalviriaRepeaterIp = \"10.77.0.2\"\r\n" +
                "CalviriaSettings.SecondGatewayIp = \"0.0.0.0\"\r\n" +
                "CalviriaSettings.slot = Slot1\r\n");
            using (var host = new Netns("tvgw"))
            using (var site = new Netns("tvrep"))
            {
                // Each socket below is bound through its own side's Run. The repeater addresses
                // sit on the site end of the link, and the gateway ports sit on the host loopback.
                Netns.Link(host, "10.77.0.1", site, "10.77.0.2");
                var proxy = host.Start("mono", ProxyExe, dir);
                var gateway = host.Run(() => Bind("127.0.0.1", 40001));
                var gatewayVoice = host.Run(() => Bind("127.0.0.1", 40012));
                var repeater = site.Run(() => Bind("10.77.0.2", 30001));
                var repeaterVoice = site.Run(() => Bind("10.77.0.2", 30012));
                try
                {
                    // Both directions are checked for two port pairs: 30001 to 40001 and back,
                    // then 30012 to 40012 and back. The repeater sends to the host's link address,
                    // and the gateway sends to 127.0.0.1.
                    Assert.True(Relays(repeater, "10.77.0.1", 30001, gateway, "from repeater"));
                    Assert.True(Relays(gateway, "127.0.0.1", 30001, repeater, "from gateway"));
                    Assert.True(Relays(repeaterVoice, "10.77.0.1", 30012, gatewayVoice, "voice in"));
                    Assert.True(Relays(gatewayVoice, "127.0.0.1", 30012, repeaterVoice, "voice out"));
                }
                finally
                {
                    Programs.Stop(proxy);
                    // The proxy is stopped before the sockets close. The namespaces are disposed
                    // afterwards by the using blocks.
                    foreach (var c in new[] { gateway, gatewayVoice, repeater, repeaterVoice })
                        c.Close();
                }
            }
        }
    }
}
