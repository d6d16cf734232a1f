/*
 * Sets an NLogger as the process logger, writes one debug and one warning line, flushes and
 * detaches it. The test then reads the day's file in a fresh temporary directory and checks each
 * line's level tag.
 */
using System;
using System.IO;
using ValneTia.Logging;
using ValneTia.Windows.Logging;
using Xunit;

namespace Tests
{
    public class LoggingTests
    {
        [Fact]
        public void NLoggerSetAsProcessLogWritesDailyFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nlog" + Guid.NewGuid().ToString("N"));
            Logger.SetLogger(new NLogger(dir, "DrabeLio", true));
            Logger.Debug("debug line");
            Logger.Warning("warning line");
            Logger.FlushAllFiles();
            Logger.SetLogger(null);

            // The file name is the prefix given to NLogger, a space, the local date as yyyy-MM-dd,
            // and ".txt".
            string file = Path.Combine(dir, "DrabeLio " + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            string text = File.ReadAllText(file);
            Assert.Contains("DEBUG debug line", text);
            Assert.Contains(" WARN warning line", text);
            Directory.Delete(dir, true);
        }
    }
}
