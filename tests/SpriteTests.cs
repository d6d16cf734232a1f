/*
 * Runs the gateway as a child process with simulated telemetry and checks that six simulated
 * radios come online for a logged-in console. It then checks how CSVRow splits one line into
 * fields and how CSVReader turns a file into rows.
 */
using System.IO;
using System.Linq;
using TurboVUi;
using Xunit;

namespace Tests
{
    public class SpriteTests
    {
        [Fact]
        public void SimulatedTelemetryRadiosBecomeAvailableToClients()
        {
            var gateway = new GatewayProcess("TelemetryUseDemoData = True\n");
            using (var client = new GatewaySession())
            {
                client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-t");
                // The six simulated radios (9081-9086) report at their own rates.
                Assert.True(Net.WaitFor(() => client.Received().OfType<UserStatusChangeMsgV2>().SelectMany(m => m.status)
                    .Where(s => s.user.id >= 9081 && s.user.id <= 9086 && s.status == USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE)
                    .Select(s => s.user.id).Distinct().Count() == 6, 20000));
            }
            // Interrupt must end the gateway with exit code 0, and the working folder must then
            // hold exactly one log file.
            Assert.Equal(0, gateway.Interrupt());
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(gateway.Dir, "logs"), "Log *.txt").Single());
            Assert.Contains("Windows-only setup (motherboard audio config, mixer state) skipped", log);
        }

        [Fact]
        public void CsvRowsSplitOnCommasOutsideQuotesAndTrim()
        {
            // Splitting happens on commas outside quotes. Fields are trimmed, and the quotes
            // around a quoted field are removed.
            Assert.Equal(new[] { "SetDeviceState", "Playback", "a, b", "line" }, new CSVRow(" SetDeviceState ,Playback,\"a, b\", line").Fields);
            // An empty line yields one empty field, and trailing commas yield empty fields.
            Assert.Equal(new[] { "" }, new CSVRow("").Fields);
            Assert.Equal(new[] { "x", "", "" }, new CSVRow("x,,").Fields);
            string file = Path.Combine(Programs.NewTempDir(), "board.cfg");
            File.WriteAllLines(file, new[] { "a,b", "", "c" });
            // The blank line in the file still counts as a row with one field, giving 2, 1, 1.
            Assert.Equal(new[] { 2, 1, 1 }, new CSVReader(file).Rows.Select(r => r.Fields.Length));
        }
    }
}
