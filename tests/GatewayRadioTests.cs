/*
 * Checks what a gateway sends to dispatch sessions, both with no radio and with a radio attached.
 * GatewayStateTests runs the gateway as its own process with demo GPS settings added. It checks
 * the login sequence, the demo positions that move over time, and dispatchers seeing each other
 * arrive and leave. GatewayRadioTests shares one in-process server across its tests, and each test
 * starts a radio on it. After each test, Dispose sets the radio back to None, stops the processes
 * the test added, and removes the file and environment variable the tests set. Each session keeps
 * every object it receives, and Wait searches that list, so earlier messages can still match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using mototrbo_lib.XCMP;
using TurboVUi;
using Xunit;

namespace Tests
{
    public class GatewayStateTests
    {
        /// <summary>
        /// Demo GPS on, and radio 101 among the radio aliases.
        /// </summary>
        const string DemoGps = "GPSUseDemoData = True\n" +
            "radioAliases[0].mototrboId = 0\nradioAliases[0].mdc = 0\nradioAliases[0].isGroup = True\nradioAliases[0].name = \"Default\"\n" +
            "radioAliases[1].mototrboId = 101\nradioAliases[1].mdc = 0\nradioAliases[1].isGroup = False\nradioAliases[1].name = \"Truck 1\"\n";

        [Fact]
        public void UnlicensedLoginGetsStateDemoGpsMovesDispatchersSeeEachOther()
        {
            // The settings are added to the end of the shipped ServerSettings.cfg, so the later
            // alias lines sit after whatever the shipped file already holds.
            using (var gateway = new GatewayProcess(DemoGps))
            using (var first = new GatewaySession())
            {
                first.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-a");
                // No radio is configured, so the first radio state the session gets must report
                // not connected.
                Assert.False(first.Wait<RadioStateChangeMsg>().connected);
                Assert.NotNull(first.Wait<UpdateRadioStateMsg>());
                // Radio 101 comes from the aliases in DemoGps and must be listed as online among
                // the statuses.
                Assert.Contains(first.Wait<UserStatusChangeMsgV2>().status, s => s.user.id == 101 && s.status == USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE);
                // Only this dispatcher is logged in, so the available-users list holds exactly one
                // user.
                Assert.Single(first.Wait<PCUserExAvailableMsg>().users);

                // Radio 101's demo positions, every 10 s, move round their circle.
                Func<List<UserAvailabilityStructV2>> positions = () => first.Received().OfType<UserStatusChangeMsgV2>()
                    .SelectMany(m => m.status).Where(s => s.user.id == 101 && s.latitude != 0).ToList();
                // The positions are rebuilt from a fresh snapshot on each poll. Statuses with
                // latitude 0 are left out, so only statuses carrying a position count. At one
                // every 10 s, two need about 20 s, which fits within the 30 s limit.
                Assert.True(Net.WaitFor(() => positions().Count >= 2, 30000), "demo positions: " + positions().Count);
                var p = positions();
                // Comparing the two points as tuples lets a change in either coordinate pass.
                Assert.NotEqual(Tuple.Create(p[0].latitude, p[0].longitude), Tuple.Create(p[1].latitude, p[1].longitude));
                Assert.InRange(p[0].latitude, 39.0, 39.2);

                using (var second = new GatewaySession())
                {
                    second.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-b");
                    // Wait also sees the single-user list received earlier, so the Length == 2
                    // predicate is what selects the list sent after the second login.
                    Assert.NotNull(first.Wait<PCUserExAvailableMsg>(m => m.users.Length == 2));
                }
                // Leaving the inner using disposes the second session and closes its connection,
                // and the first dispatcher must be told it left.
                Assert.NotNull(first.Wait<PCUserExUnavailableMsg>());
            }
        }
    }

    /// <summary>
    /// The gateway started in this process, so that its radio part can be started past the
    /// licence check; clients reach it on its port over loopback.
    /// </summary>
    public sealed class InProcessGateway : IDisposable
    {
        /// <summary>
        /// xUnit builds one fixture for the test class, so every test below talks to the same
        /// started server until the fixture is disposed.
        /// </summary>
        public readonly TurboVUi_Gateway_Server Server = new TurboVUi_Gateway_Server();

        public InProcessGateway()
        {
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so Dispose runs between
    /// tests while the fixture's server keeps running.
    /// </summary>
    public class GatewayRadioTests : IClassFixture<InProcessGateway>, IDisposable
    {
        readonly TurboVUi_Gateway_Server server;
        /// <summary>
        /// Processes the tests start, which Dispose stops.
        /// </summary>
        readonly List<Process> processes = new List<Process>();

        public GatewayRadioTests(InProcessGateway gateway)
        {
            server = gateway.Server;
        }

        public void Dispose()
        {
            // Setting the radio back to None first means the next test starts with no radio,
            // whichever one this test started.
            server.StartRadio(RadioConnectionType.None);
            foreach (var p in processes)
                Programs.Stop(p);
            // File.Delete does not throw when the file is absent, so tests that never create this
            // file are fine.
            File.Delete("ComPortConfig.dat");
            // Setting the variable to null removes it from the process environment.
            Environment.SetEnvironmentVariable("WDINTERFACE_INPUT", null);
        }

        [Fact]
        public void ClientDrivesTheRadioAndGetsItsStateDisplayAndEmergencies()
        {
            // The processes list is passed in so that Dispose stops whatever is started here.
            var standIn = KenwoodRadioTests.StandIn("com7", processes);
            using (var client = new GatewaySession())
            {
                client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-r");
                Assert.NotNull(client.Wait<PCUserExAvailableMsg>());
                // Clearing drops the login messages, so the waits below match only what arrives
                // once the radio connects.
                client.Clear();
                // Logged in before the radio connects: its display and state come on the connect.
                KenwoodRadioTests.StartRadio(server, "com7");
                // Up to 30 s is allowed for the radio to connect.
                Assert.NotNull(client.Wait<RadioStateChangeMsg>(m => m.connected, 30000));
                Assert.NotNull(client.Wait<RadioDisplayMsg>(m => m.PlainText == "CH A1" && m.region == DISPLAY_REGION.LINE_2, 5000));
                // Connected before it has read its scan state: a later state (on the change, or the
                // refresh) shows scan on.
                Assert.NotNull(client.Wait<UpdateRadioStateMsg>(m => m.scanState));

                // The assertion at the next step but one reads the zone and then the channel: this
                // request must leave the radio on zone 2, channel 1.
                client.Connection.SendObject(new ChannelZoneStateMsg(1, 2));
                Assert.NotNull(client.Wait<RadioDisplayMsg>(m => m.PlainText == "CH B1" && m.region == DISPLAY_REGION.LINE_2));
                Assert.Equal(new[] { 2, 1 }, new[] { standIn.ZoneNumber, standIn.ChannelNumber });

                // The scan change must show in both places: in the state the gateway sends and in
                // the standIn's own Scanning flag.
                client.Connection.SendObject(new ScanStateMsg(false));
                Assert.NotNull(client.Wait<UpdateRadioStateMsg>(m => !m.scanState));
                Assert.False(standIn.Scanning);

                // A digital emergency status (229) from unit 20.
                standIn.Unsolicited("dUU00020U00001229");
                // user.id is a ulong, hence 20ul.
                Assert.Equal(20ul, client.Wait<EmergencyReceiveMsg>().user.id);

                // Texts both ways on the digital channel.
                client.Connection.SendObject(new SendTextMsg(User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 20, ""), "hello"));
                Assert.True(client.Wait<AckTextMsg>(15000).success);
                // The command that reaches the radio carries the unit number and then the text.
                Assert.Contains("dSU00020hello", standIn.Commands);
                standIn.Unsolicited("dSU00020U00001hi there");
                var text = client.Wait<ReceiveTextMsg>();
                // Both fields go into one array, so a single assertion reports a mismatch in
                // either.
                Assert.Equal(new object[] { 20ul, "hi there" }, new object[] { text.user.id, text.text });
            }
        }

        [Fact]
        public void BackgroundAndUnloggedClientsGetNoRadioMessages()
        {
            // The file named by WDINTERFACE_INPUT holds the input level the test toggles. It
            // starts at "0", and writing "1" below is what starts the receive.
            string input = Path.Combine(Programs.NewTempDir(), "input");
            File.WriteAllText(input, "0");
            Environment.SetEnvironmentVariable("WDINTERFACE_INPUT", input);
            GlobalServerSettings.ServerSettings.Analog4Wire.RxActiveState = IOActiveState.Low;
            // These settings are changed before StartRadio, with VOX off, so the input the test
            // drives is what marks a receive.
            GlobalServerSettings.ServerSettings.Analog4Wire.EnableVOX = false;
            server.StartRadio(RadioConnectionType.Analog4Wire);
            using (var normal = new GatewaySession())
            using (var background = new GatewaySession())
            using (var unlogged = new GatewaySession())
            {
                normal.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-n");
                background.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-g");
                background.Connection.SendObject(new SetClientModeMsg { Mode = ClientMode.BACKGROUND });
                // SendObject returns before the gateway handles the mode change. Waiting until the
                // server's listener shows a BACKGROUND connection stops the receive from racing
                // ahead of it.
                Assert.True(Net.WaitFor(() => server.Listener.GetDispatchConnections().Any(c => server.Listener.GetUserInformation(c).ClientMode == ClientMode.BACKGROUND), 5000));
                background.Clear();
                unlogged.Clear();

                // COR: the radio receives, its display changes.
                File.WriteAllText(input, "1");
                Assert.NotNull(normal.Wait<RadioDisplayMsg>(m => m.PlainText == "Receiving"));
                // After the normal session has its message, half a second gives any message
                // wrongly sent to the other two time to arrive.
                Thread.Sleep(500);
                foreach (var session in new[] { background, unlogged })
                    Assert.DoesNotContain(session.Received(), m => m is RadioDisplayMsg || m is UpdateRadioStateMsg);
                // Setting the input back to "0" ends the receive before Dispose changes the radio.
                File.WriteAllText(input, "0");
            }
        }
    }
}
