using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AsyncSocket;
using TurboVUi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The gateway exe started as README starts it: under xvfb-run, in a folder with the shipped
    /// ServerSettings.cfg, with the watchdog board stand-in.
    /// </summary>
    public sealed class GatewayProcess : IDisposable
    {
        public const int Port = 48222;
        readonly Process xvfbRun;
        public readonly string Dir = Programs.NewTempDir();

        public GatewayProcess() : this("") { }

        /// <summary>
        /// settings: lines added to the shipped ServerSettings.cfg; ns: a network namespace to run
        /// it in; stick: a folder mounted (on itself) in a mount namespace of the gateway's own, as
        /// a USB stick is.
        /// </summary>
        internal GatewayProcess(string settings, Netns ns = null, string stick = null)
        {
            string exe = Programs.Exe("011_TurboVUi", "TurboVUi.exe");
            File.WriteAllText(Path.Combine(Dir, "ServerSettings.cfg"), File.ReadAllText(Path.Combine(Path.GetDirectoryName(exe), "ServerSettings.cfg")) + "\n" + settings);
            var env = new Dictionary<string, string>
            {
                ["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "registry"),
                ["LD_LIBRARY_PATH"] = Path.Combine(Programs.RepoRoot(), "stubs", "native"),
                ["WDINTERFACE_LOG"] = Path.Combine(Dir, "wd.log"),
            };
            // Sprite starts last but one in the gateway's start (the box's stand-in says so), so a
            // Ctrl+C from a test cannot land in the middle of the start.
            bool started = false;
            Action<string> output = line => started |= line.StartsWith("Sprite box:");
            string run = "xvfb-run -a mono " + exe;
            xvfbRun = ns != null ? Programs.Start("ip", "netns exec " + ns.Name + " " + run, Dir, env, output)
                : stick != null ? Programs.Start("unshare", "-m sh -c \"mount --bind " + stick + " " + stick + " && exec " + run + "\"", Dir, env, output)
                : Programs.Start("xvfb-run", "-a mono " + exe, Dir, env, output);
            Assert.True(Net.WaitFor(() => started && (ns == null ? Listening() : ns.Run(Listening)), 30000), "gateway is not listening");
        }

        public static bool Listening()
        {
            try { using (var c = new TcpClient("127.0.0.1", Port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>
        /// Ctrl+C to the gateway (mono under xvfb-run); its exit code.
        /// </summary>
        public int Interrupt()
        {
            var pgrep = Process.Start(new ProcessStartInfo("pgrep", "-P " + xvfbRun.Id + " -x mono") { UseShellExecute = false, RedirectStandardOutput = true });
            string pid = pgrep.StandardOutput.ReadToEnd().Trim();
            pgrep.WaitForExit();
            Process.Start("kill", "-INT " + pid).WaitForExit();
            Assert.True(xvfbRun.WaitForExit(15000), "gateway did not stop");
            return xvfbRun.ExitCode;
        }

        public void Dispose()
        {
            if (!xvfbRun.HasExited)
                Interrupt();
        }
    }

    /// <summary>
    /// A dispatch client's connection: keeps pinging and collects what the gateway sends.
    /// </summary>
    public sealed class GatewaySession : IDisposable
    {
        public readonly SocketConnection Connection;
        readonly List<object> received = new List<object>();
        readonly Timer pinger;

        static GatewaySession() { MessageTypes.RegisterAll(); }

        public GatewaySession(IPAddress address = null)
        {
            Connection = Net.Connect(GatewayProcess.Port, address, (c, obj, header, data) => { lock (received) received.Add(obj); });
            pinger = new Timer(_ => Connection.SendPing(), null, 1000, 1000);
        }

        /// <summary>
        /// The first message of type T (that matches) within ms; the default is generous, as only
        /// a wait that fails takes that long.
        /// </summary>
        public T Wait<T>(int ms = 15000) where T : class
        {
            return Wait<T>(m => true, ms);
        }

        public T Wait<T>(Func<T, bool> match, int ms = 15000) where T : class
        {
            T found = null;
            Net.WaitFor(() => { lock (received) return (found = received.OfType<T>().FirstOrDefault(match)) != null; }, ms);
            return found;
        }

        public List<object> Received()
        {
            lock (received) return received.ToList();
        }

        public void Clear()
        {
            lock (received) received.Clear();
        }

        public LoginReply Login(LICENSE_TYPE type, string user, string pass, int major, string licenceId, AudioFormatCompression audio = AudioFormatCompression.NONE)
        {
            var login = new LoginRequest(type, user, pass, "tester", "test-pc", new[] { "127.0.0.1" }, "00:00:5E:00:53:01", major, 0);
            login.dispatchLicenseId = licenceId;
            login.receiveAudioCompression = audio;
            Connection.SendObject(login);
            return Wait<LoginReply>();
        }

        public void Dispose()
        {
            pinger.Dispose();
            Connection.Dispose();
        }
    }

    public class GatewayLoginTests : IClassFixture<GatewayProcess>
    {
        public GatewayLoginTests(GatewayProcess gateway) { MessageTypes.RegisterAll(); }

        [Fact]
        public void UnlicensedGatewayGivesDemoLogins()
        {
            using (var session = new GatewaySession())
            {
                Assert.Equal(TurboVUi_Gateway_Server.MajVersion, session.Wait<ServerConnectVersionMsg>().serverMajorVersion);
                var reply = session.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-1");
                Assert.Equal(LOGIN_REPLY.DEMO_SUCCESSFUL, reply.response);
                Assert.Equal(new SettingsManager().GetDemoTimeout(), reply.trialTimeout);
                Assert.Contains("activation period has expired", session.Wait<ClientNotifyMsg>().message);
            }
            // SOLO: the seeded admin account; no solo licences, so a demo too.
            using (var session = new GatewaySession())
                Assert.Equal(LOGIN_REPLY.DEMO_SUCCESSFUL, session.Login(LICENSE_TYPE.SOLO, "admin", "admin", 5, "").response);
        }

        [Fact]
        public void FailedLoginsGetTheirReplies()
        {
            using (var session = new GatewaySession())
                Assert.Equal(LOGIN_REPLY.FAILED_USERNAME, session.Login(LICENSE_TYPE.CONSOLE, "admin", "wrong", 8, "licence-2").response);
            using (var session = new GatewaySession())
                Assert.Equal(LOGIN_REPLY.FAILED_BAD_VERSION, session.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 7, "licence-3").response);
            using (var session = new GatewaySession())
                Assert.Equal(LOGIN_REPLY.NO_LICENSE_KEY, session.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "").response);
            using (var session = new GatewaySession())
                Assert.Equal(LOGIN_REPLY.FAILED_BAD_VERSION, session.Login(LICENSE_TYPE.SOLO, "admin", "admin", 4, "").response);
        }

        [Fact]
        public void PatchLoginFromAnotherGatewayOnlyAndNotFromItself()
        {
            string ownMac = NetworkManagement.GetNetworkSettings(NetworkManagement.GetAllNetworkAdapterNames()[0]).MACAddress;
            foreach (var mac in new[] { "00005E005302", ownMac })
            {
                var client = new TurboVUi_Gateway_Client(TurboVUiEndPoint.Parse("127.0.0.1"), 9);
                client.MACOverride = mac;
                LoginReply reply = null;
                client.OnConnect += (c, r) => reply = r;
                client.Connect();
                Assert.True(Net.WaitFor(() => reply != null, 5000));
                // Unlicensed, an accepted login is a demo login.
                Assert.Equal(mac == ownMac ? LOGIN_REPLY.FAILED_INVALID_MAC : LOGIN_REPLY.DEMO_SUCCESSFUL, reply.response);
                client.Disconnect();
            }
        }

        [Fact]
        public void ClientThatNeverLogsInIsDropped()
        {
            using (var session = new GatewaySession())
            {
                Assert.NotNull(session.Wait<ExitClientApplicationMsg>(20000));
                Assert.True(Net.WaitFor(() => session.Connection.Closed, 5000));
            }
        }
    }

    public class GatewayStartStopTests
    {
        [Fact]
        public void WatchdogIsKickedAndCtrlCStopsTheGatewayCleanly()
        {
            var gateway = new GatewayProcess();
            // The kick timer opens and configures the board, then keeps its watch thread alive.
            string wdLog = Path.Combine(gateway.Dir, "wd.log");
            Assert.True(Net.WaitFor(() => File.Exists(wdLog) && File.ReadAllText(wdLog).Contains("ThreadKeepAliveWd 0 1"), 10000));
            Assert.StartsWith("Open", File.ReadAllLines(wdLog)[0]);
            Assert.Equal(0, gateway.Interrupt());
            Assert.False(GatewayProcess.Listening());
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(gateway.Dir, "logs"), "Log *.txt").Single());
            Assert.Contains("Gateway started: radio None", log);
            Assert.Contains("Gateway stopped", log);
        }

        [Fact]
        public void SettingsAtTheRootOfAMountedStickAreImported()
        {
            string stick = Programs.NewTempDir();
            // A configured gateway's address (settings still at the default one are not saved).
            File.WriteAllText(Path.Combine(stick, "ServerSettings.cfg"), "GatewayName = \"From the stick\"\nNetworkInfo.IpAddress = \"192.168.1.50\"\n");
            using (var gateway = new GatewayProcess("", null, stick))
                // Imported, the stick's file renamed, the gateway's own saved (it then ends itself).
                Assert.True(Net.WaitFor(() => File.Exists(Path.Combine(stick, "ServerSettings_Installed.cfg"))
                    && File.ReadAllText(Path.Combine(gateway.Dir, "ServerSettings.cfg")).Contains("From the stick"), 30000), "not imported");
        }
    }
}
