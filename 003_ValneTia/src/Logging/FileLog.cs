/*
 * Keeps one open StreamWriter per log name, with the path it writes in a second dictionary under
 * the same key. Every write and flush happens under a lock on writers. When the local date
 * changes, the path changes, so the old writer is closed and a new file opened. Lines can stay
 * buffered until FlushAllFiles runs, either when called or at process exit.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FileLogLib
{
    /// <summary>
    /// Writes one text file per log name and day under logs/ ("logs/Name yyyy-MM-dd.txt").
    /// Calls without a name go to the "Log" file.
    /// </summary>
    public static class FileLog
    {
        const string DefaultName = "Log";
        static readonly Dictionary<string, StreamWriter> writers = new Dictionary<string, StreamWriter>();
        static readonly Dictionary<string, string> writerPaths = new Dictionary<string, string>();

        static FileLog()
        {
            // At process exit, flushes every writer still open so buffered lines reach disk.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => FlushAllFiles();
        }

        public static void Debug(string message) { Write(DefaultName, "DEBUG", message); }
        public static void Debug(string logName, string message) { Write(logName, "DEBUG", message); }
        public static void Warning(string message) { Write(DefaultName, "WARN", message); }
        public static void Warning(string logName, string message) { Write(logName, "WARN", message); }
        public static void Error(string message) { Write(DefaultName, "ERROR", message); }
        public static void Error(string logName, string message) { Write(logName, "ERROR", message); }

        public static void FlushAllFiles()
        {
            lock (writers)
            {
                foreach (var writer in writers.Values)
                    writer.Flush();
            }
        }

        static void Write(string logName, string level, string message)
        {
            DateTime now = DateTime.Now;
            // Uses the local date: the name "Radio" writes to "logs/Radio yyyy-MM-dd.txt" for the
            // current day.
            string path = Path.Combine("logs", logName + " " + now.ToString("yyyy-MM-dd") + ".txt");
            try
            {
                lock (writers)
                {
                    StreamWriter writer;
                    // writerPaths is read only when a writer exists, and both dictionaries are
                    // always set together. A new day gives a different path, which disposes the
                    // old writer.
                    if (!writers.TryGetValue(logName, out writer) || writerPaths[logName] != path)
                    {
                        if (writer != null)
                            writer.Dispose();
                        Directory.CreateDirectory("logs");
                        // Opens in append mode, so a restart on the same day adds to that day's
                        // file.
                        writer = new StreamWriter(path, true);
                        writers[logName] = writer;
                        writerPaths[logName] = path;
                    }
                    // Each line is the time to the millisecond, then the level, then the message.
                    writer.WriteLine(now.ToString("HH:mm:ss.fff") + " " + level + " " + message);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop its caller.
            }
        }
    }
}
