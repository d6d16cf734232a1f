/*
 * Builds paths to the repository's built programs and runs them as child processes for the tests,
 * forwarding stdout line by line and draining stderr. RepoRoot anchors Exe. StartSerialPair adds a
 * socat pseudo-terminal pair on top of Start. Stop ends any process these return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Starts the project's programs and the stand-ins the README starts them with.
    /// </summary>
    public static class Programs
    {
        public static string RepoRoot()
        {
            // The walk goes up from the test assembly's folder, so the test binaries must sit
            // somewhere below the folder that holds TurboVUi.sln.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "TurboVUi.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static string Exe(string part, string name)
        {
            // Only the Debug net48 output is looked up, so the named part must be built in that
            // configuration first.
            return Path.Combine(RepoRoot(), part, "bin", "Debug", "net48", name);
        }

        public static string NewTempDir()
        {
            // A fresh GUID, written as 32 hex digits, gives each call its own folder, and nothing
            // here deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "tv" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// output: given each line the program writes to stdout.
        /// </summary>
        public static Process Start(string file, string args, string workDir, Dictionary<string, string> env = null, Action<string> output = null)
        {
            var info = new ProcessStartInfo(file, args)
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Entries in env override the variables the child would otherwise inherit.
            if (env != null)
                foreach (var kv in env)
                    info.EnvironmentVariables[kv.Key] = kv.Value;
            var p = Process.Start(info);
            p.OutputDataReceived += (s, e) => { if (e.Data != null && output != null) output(e.Data); };
            // Stderr is read and dropped so that a child writing a lot to it cannot fill the pipe
            // and block.
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        /// <summary>
        /// A pty pair linked as workDir/name (the serial port the program opens) and workDir/namepeer.
        /// </summary>
        public static Process StartSerialPair(string workDir, string name)
        {
            string link = Path.Combine(workDir, name);
            // Links that a killed socat left behind.
            File.Delete(link);
            // File.Delete does not throw for a missing path, so these calls are harmless when no
            // old links exist.
            File.Delete(link + "peer");
            var p = Start("socat", "pty,raw,echo=0,link=./" + name + " pty,raw,echo=0,link=./" + name + "peer", workDir);
            // Waits up to 100 × 50 ms = 5 s for both links, and returns the process even if they
            // never appear.
            for (int i = 0; i < 100 && !(File.Exists(link) && File.Exists(link + "peer")); i++)
                Thread.Sleep(50);
            return p;
        }

        public static void Stop(Process p)
        {
            // Kill is followed by a wait of up to 3 s. Any exception, such as the process ending
            // between the check and the kill, is ignored.
            try { if (!p.HasExited) p.Kill(); p.WaitForExit(3000); }
            catch (Exception) { }
        }
    }
}
