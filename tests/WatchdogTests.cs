/*
 * Runs the watchdog under mono, first with no serial port and then with a socat pair linked as
 * com2. A preloaded shim library logs serial modem-line changes, and a second library logs the
 * watchdog calls. The test then checks both logs for the open call, the twenty numbered
 * ThreadStopWd calls and the timing of the line pulses.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    public class WatchdogTests
    {
        [Fact]
        public void OpensBoardThenPulsesSerialLinesAndSurvivesMissingPort()
        {
            string dir = Programs.NewTempDir();
            string native = Path.Combine(Programs.RepoRoot(), "stubs", "native");
            // The preload and library path make the loader take both libraries from stubs/native.
            // The two *_LOG variables name the files they write, inside the temp folder.
            var env = new Dictionary<string, string>
            {
                ["LD_PRELOAD"] = Path.Combine(native, "libmodemshim.so"),
                ["LD_LIBRARY_PATH"] = native,
                ["MODEMSHIM_LOG"] = Path.Combine(dir, "modem.log"),
                ["WDINTERFACE_LOG"] = Path.Combine(dir, "wd.log"),
            };
            var watchdog = Programs.Start("mono", Programs.Exe("012_Watchdog", "Watchdog.exe"), dir, env);
            Thread.Sleep(3000);
            // No com2 yet: the beat fails and the program goes on.
            Assert.False(watchdog.HasExited);
            // With com2 missing, no modem line has been set yet, so its log does not exist.
            Assert.False(File.Exists(Path.Combine(dir, "modem.log")));

            var socat = Programs.StartSerialPair(dir, "com2");
            Thread.Sleep(6000);
            Programs.Stop(watchdog);
            Programs.Stop(socat);

            var calls = File.ReadAllLines(Path.Combine(dir, "wd.log"));
            Assert.StartsWith("Open", calls[0]);
            Assert.Equal(Enumerable.Range(0, 20).Select(i => "ThreadStopWd " + i), calls.Skip(1).Take(20));

            // Lines: "seconds fd RTS DTR". A pulse starts when both are high and ends when both are low.
            var starts = new List<double>();
            var lengths = new List<double>();
            foreach (var line in File.ReadAllLines(Path.Combine(dir, "modem.log")))
            {
                var f = line.Split(' ');
                double t = double.Parse(f[0], CultureInfo.InvariantCulture);
                // A low-low line counts only after an unmatched start, so repeated lows add no
                // lengths.
                if (f[2] == "1" && f[3] == "1")
                    starts.Add(t);
                else if (f[2] == "0" && f[3] == "0" && starts.Count > lengths.Count)
                    lengths.Add(t - starts[starts.Count - 1]);
            }
            Assert.True(lengths.Count >= 2, "pulses: " + lengths.Count);
            Assert.All(lengths, l => Assert.InRange(l, 0.2, 0.6));
            // Only the first two starts are compared to check the beat interval.
            Assert.InRange(starts[1] - starts[0], 2.1, 3.0);
            Directory.Delete(dir, true);
        }
    }
}
