/*
 * Runs the gateway program and the server's radio part against test peers to check the ICU
 * configuration protocol, proxy-service shutdown and MotoTrbo behaviour. The ICU test builds two
 * network namespaces joined by a veth pair and starts the gateway in one. From the other it probes
 * over UDP, reads settings over TCP and sends settings requests in a set order, because the
 * gateway answers sets at most once per 5 s. The MotoTrbo tests share one in-process gateway
 * through a class fixture and reach the active radio through the static iRadioProxy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using AsyncSocket;
using CustomSerializer;
using TurboVUi;
using TurboVUi.Radio_Adapters.MotoTrbo;
using Xunit;

namespace Tests
{
    public class IcuTests
    {
        /// <summary>
        /// Index 0 is the gateway's address on va in the first namespace and index 1 is the test's
        /// address on vb; Netns.Link puts each in a /24 on the same veth pair.
        /// </summary>
        static readonly string[] Ip = { "10.79.0.1", "10.79.0.2" };

        /// <summary>
        /// Builds a new request on each call, so a caller can change fields such as AdminPassword
        /// without affecting later requests. It copies NetworkInfo and RadioId from the last get,
        /// so a set leaves the gateway's network and radio id as they were. It also logs in as
        /// "admin" and sends no zones and one account.
        /// </summary>
        static ICUSetSettings Set(ICUGetSettingsResponse current, string name)
        {
            return new ICUSetSettings
            {
                LoginPassword = "admin", DestMac = "", Name = name, AdminPassword = "admin", UserPassword = "user",
                NetworkInfo = current.NetworkInfo, NTPServer = "", RadioId = current.RadioId, Zones = new Zone[0],
                Accounts = new[] { new ICUUserAccount { User = "dispatcher", Pass = "pw" } }, ServerPort = GatewayProcess.Port,
            };
        }

        /// <summary>
        /// The gateway program in a namespace of its own (its adapter va, a default route there so
        /// its broadcasts leave by it); the test's side in another, across a veth pair.
        /// </summary>
        [Fact]
        public void ProbeGetAndSetFollowTheirRules()
        {
            MessageTypes.RegisterAll();
            // The nested usings dispose in reverse order: the gateway process ends first and both
            // namespaces are deleted after it.
            using (var nsA = new Netns("tvia"))
            using (var nsB = new Netns("tvib"))
            {
                Netns.Link(nsA, Ip[0], nsB, Ip[1]);
                Process.Start(new ProcessStartInfo("ip", "-n " + nsA.Name + " route add default dev va") { UseShellExecute = false }).WaitForExit();
                using (var gateway = new GatewayProcess("NetworkAdapter = \"va\"\n", nsA))
                {
                    // UDP probe: the answer is a broadcast to 48501, [CRC32][object].
                    var answer = nsB.Run(() =>
                    {
                        // Binds ICUPortTx in the test namespace, the port the gateway's broadcast
                        // answer arrives on; this socket exists only inside nsB.
                        using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, ICU.ICUPortTx)))
                        {
                            // A 1000 ms timeout makes Receive throw SocketException when nothing
                            // arrives, so each loop pass ends after at most about 1 s.
                            udp.Client.ReceiveTimeout = 1000;
                            byte[] probe = CompactSerializer.Serialize(new ICUProbe { CTIProtocolId = 7 });
                            var from = new IPEndPoint(IPAddress.Any, 0);
                            byte[] datagram = null;
                            // ICU starts after the client port: probe until it answers.
                            for (int i = 0; i < 15 && datagram == null; i++)
                            {
                                // Each datagram is the 4-byte CRC32 of the serialized probe
                                // followed by the probe itself, so its length is probe.Length + 4.
                                // It is sent to ICUPortRx at the gateway's address.
                                udp.Send(BitConverter.GetBytes(Shared.Crc32.ComputeChecksum(probe)).Concat(probe).ToArray(), probe.Length + 4, new IPEndPoint(IPAddress.Parse(Ip[0]), ICU.ICUPortRx));
                                try { datagram = udp.Receive(ref from); }
                                catch (SocketException) { }
                            }
                            // Null here means all 15 attempts timed out with no answer.
                            Assert.NotNull(datagram);
                            // Checks the first 4 bytes against the CRC32 of everything after them,
                            // the same layout the probe used.
                            Assert.Equal(BitConverter.ToUInt32(datagram, 0), Shared.Crc32.ComputeChecksum(datagram.Skip(4).ToArray()));
                            return (ICUProbeResponse)CompactSerializer.Deserialize(datagram.Skip(4).ToArray());
                        }
                    });
                    // The protocol id 7 sent in the probe is echoed back. RadioType is None
                    // because this gateway was started with no radio.
                    Assert.Equal(7, answer.CTIProtocolId);
                    Assert.Equal(RadioConnectionType.None, answer.RadioType);
                    Assert.Equal(GatewayProcess.Port, answer.ServerPort);
                    Assert.Equal(Ip[0], answer.NetworkInfo.IpAddress);

                    // TCP: get with the admin password, refused without it.
                    var icu = nsB.Run(() => Net.Connect(ICU.ICUPortRx, IPAddress.Parse(Ip[0])));
                    // Waits up to 3 s for the reply; an unanswered request yields null, which the
                    // early second set below relies on.
                    Func<object, object> ask = request => icu.SendObjectToServerWait(request, TimeSpan.FromSeconds(3));
                    // A wrong login password is still answered, but with an authentication error
                    // instead of settings.
                    Assert.Equal(ICU_ERROR.ERROR_AUTHENTICATION, ((ICUGetSettingsResponse)ask(new ICUGetSettings { LoginPassword = "wrong" })).error);
                    var current = (ICUGetSettingsResponse)ask(new ICUGetSettings { LoginPassword = "admin" });
                    // The settings, with the word that no radio is connected (the radio is none).
                    Assert.Equal(ICU_ERROR.ERROR_RADIOBUSY, current.error);
                    // With no licence configured, the gateway reports zero solo licences and an
                    // empty key.
                    Assert.Equal(GatewayProcess.Port, current.ServerPort);
                    Assert.Equal(0, current.SoloLicenses);
                    Assert.Equal("", current.LicenseKey);

                    // Set: a name and an account, saved, with no new admin password (the admin
                    // keeps the one he logged in with); a second set within 5 s goes unanswered.
                    var named = Set(current, "Gateway ICU");
                    named.AdminPassword = "";
                    Assert.Equal(ICU_ERROR.ERROR_NONE, ((ICUSetSettingsResponse)ask(named)).error);
                    // The accepted set is written at once to ServerSettings.cfg in the gateway's
                    // directory, under the GatewayName key.
                    string saved = File.ReadAllText(Path.Combine(gateway.Dir, "ServerSettings.cfg"));
                    Assert.Contains("GatewayName = \"Gateway ICU\"", saved);
                    Assert.Contains("\"dispatcher\"", saved);
                    // A get straight after a set is still answered, so the 5 s limit applies only
                    // to sets.
                    Assert.Equal(ICU_ERROR.ERROR_RADIOBUSY, ((ICUGetSettingsResponse)ask(new ICUGetSettings { LoginPassword = "admin" })).error);
                    Assert.Null(ask(Set(current, "Too Soon")));

                    // The licence decides: a key the gateway refuses, another radio type.
                    Thread.Sleep(5200);
                    var keyed = Set(current, "Keyed");
                    keyed.LicenseKey = "ABCD-1234";
                    // The gateway refuses this key and reports ERROR_BADLICENSE.
                    Assert.Equal(ICU_ERROR.ERROR_BADLICENSE, ((ICUSetSettingsResponse)ask(keyed)).error);
                    Thread.Sleep(5200);
                    var kenwood = Set(current, "Kenwood");
                    kenwood.RadioType = RadioConnectionType.Kenwood;
                    // Asking for a Kenwood radio without a licence for it gives
                    // ERROR_LICENSE_DENIED rather than a saved setting.
                    Assert.Equal(ICU_ERROR.ERROR_LICENSE_DENIED, ((ICUSetSettingsResponse)ask(kenwood)).error);
                    // Closes the TCP connection before the gateway process is disposed.
                    icu.Dispose();
                }
            }
        }

        /// <summary>
        /// Starts the proxy service under mono in a temporary directory and collects its stdout
        /// lines. It then starts the gateway and expects the service to report that it runs no
        /// proxy. The finally block stops the service even when an assertion fails.
        /// </summary>
        [Fact]
        public void TheGatewayDisablesARunningProxyServiceAtStart()
        {
            string dir = Programs.NewTempDir();
            // The output handler runs off the test thread, so the lines go into a concurrent queue
            // that the waits read.
            var said = new System.Collections.Concurrent.ConcurrentQueue<string>();
            var proxy = Process.Start(new ProcessStartInfo("mono", Programs.Exe("010_TurboProxyService", "TurboProxyService.exe"))
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
            // A null Data marks the end of the stream and is not queued.
            proxy.OutputDataReceived += (o, e) => { if (e.Data != null) said.Enqueue(e.Data); };
            proxy.BeginOutputReadLine();
            try
            {
                Assert.True(Net.WaitFor(() => said.Contains("Proxy service started successfully"), 20000));
                // The service disables the proxy at its own start too: only what it says later counts.
                string line;
                // Empties the queue so that the "Running no proxy." line the service prints at its
                // own start cannot satisfy the wait below.
                while (said.TryDequeue(out line)) { }
                // The service says what it runs (its log line).
                using (var gateway = new GatewayProcess())
                    Assert.True(Net.WaitFor(() => said.Contains("Running no proxy."), 20000));
            }
            finally
            {
                Programs.Stop(proxy);
            }
        }
    }

    /// <summary>
    /// Through IClassFixture, one InProcessGateway is created for all tests in this class, and
    /// every test gets its Server.
    /// </summary>
    public class MotoTrboTests : IClassFixture<InProcessGateway>
    {
        readonly TurboVUi_Gateway_Server server;

        public MotoTrboTests(InProcessGateway gateway) { server = gateway.Server; }

        [Fact]
        public void WithNoRadioFoundTheMotoTrboRadioStaysDisconnectedAndRefuses()
        {
            // Replaces the server's radio part with a MotoTrbo one; iRadioProxy, read next, is the
            // static proxy to it.
            server.StartRadio(RadioConnectionType.MotoTrbo);
            var radio = TurboVUi_Gateway_Server.iRadioProxy;
            using (var client = new GatewaySession())
            {
                client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-m");
                // The first radio-state message after login reports that no radio is connected.
                Assert.False(client.Wait<RadioStateChangeMsg>().connected);
            }
            // Its reconnect timer (5 s) runs, and finds no radio.
            Thread.Sleep(6000);
            // While disconnected, the radio refuses calls and zone changes and reports no zones.
            Assert.False(radio.Connection.IsRadioConnected());
            Assert.False(radio.Call.DefaultCall());
            Assert.False(radio.Functions.SetZoneChan(1, 1));
            Assert.Empty(radio.Functions.GetAllZonesChans());
            // Replaced, it frees its GPS port.
            Func<bool> gpsPortBound = () => IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(e => e.Port == 4001);
            Assert.True(gpsPortBound());
            // Starting radio type None replaces the MotoTrbo radio; the port must be released
            // within 5 s.
            server.StartRadio(RadioConnectionType.None);
            Assert.True(Net.WaitFor(() => !gpsPortBound(), 5000), "GPS port still bound");
        }

        [Fact]
        public void CallStatesConvertBothWays()
        {
            var state = new CurrentCallState();
            // Reset first, so every field the test does not set keeps its reset value.
            state.Reset();
            state.callDirection = CALL_DIRECTION.CD_CLEAR;
            state.callFrom = User.CreateRadioId(mototrbo_lib.XCMP.XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 20, "");
            state.group = 5;
            // Worked case: CD_CLEAR becomes Hang. The nonzero group 5 becomes a group destination
            // with id 5, and the radio id 20 in callFrom becomes the source.
            var info = CallStateConverter.ToRadioCallInfo(state);
            Assert.Equal(RadioCallDirection.Hang, info.CallDirection);
            Assert.Equal(RadioIdType.Group, info.DstId.IdType);
            Assert.Equal(5u, info.DstId.Id);
            Assert.Equal(20u, info.SrcId.Id);
            state.callDirection = CALL_DIRECTION.CD_MONITOR;
            Assert.Equal(RadioCallDirection.Rx, CallStateConverter.ToRadioCallInfo(state).CallDirection);

            // Reverse direction: a group destination 7 gives GROUP_CALL with group 7. A private
            // destination 9 gives USER_TO_USER_CALL and leaves group at 0.
            var group = CallStateConverter.ToCurrentCallState(new RadioCallInfo(RadioCallDirection.Tx, new RadioId(20, RadioIdType.Private, RadioIdDisplayType.Dec), new RadioId(7, RadioIdType.Group, RadioIdDisplayType.Dec)));
            Assert.Equal(mototrbo_lib.XCMP.XCMP_CALLCTRL_CALLTYPE.XCMP_CALLCTRL_GROUP_CALL, group.callType);
            Assert.Equal(7u, group.group);
            var single = CallStateConverter.ToCurrentCallState(new RadioCallInfo(RadioCallDirection.Tx, new RadioId(20, RadioIdType.Private, RadioIdDisplayType.Dec), new RadioId(9, RadioIdType.Private, RadioIdDisplayType.Dec)));
            Assert.Equal(mototrbo_lib.XCMP.XCMP_CALLCTRL_CALLTYPE.XCMP_CALLCTRL_USER_TO_USER_CALL, single.callType);
            Assert.Equal(0u, single.group);
        }
    }
}
