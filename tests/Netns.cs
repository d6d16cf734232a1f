using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A network namespace the test makes (iproute2) and removes, so that peers that need their
    /// own addresses never touch this machine's network.
    /// </summary>
    public sealed class Netns : IDisposable
    {
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] static extern int setns(int fd, int nstype);
        const int CLONE_NEWNET = 0x40000000;

        public string Name { get; private set; }

        public Netns(string name)
        {
            Name = name + Process.GetCurrentProcess().Id;
            Ip("netns add " + Name);
            Ip("-n " + Name + " link set lo up");
        }

        /// <summary>
        /// A veth pair between two namespaces, with an address on each end (a /24).
        /// </summary>
        public static void Link(Netns a, string addressA, Netns b, string addressB)
        {
            Ip("-n " + a.Name + " link add va type veth peer name vb netns " + b.Name);
            Ip("-n " + a.Name + " addr add " + addressA + "/24 dev va");
            Ip("-n " + b.Name + " addr add " + addressB + "/24 dev vb");
            Ip("-n " + a.Name + " link set va up");
            Ip("-n " + b.Name + " link set vb up");
        }

        /// <summary>
        /// Runs f on a thread that has entered this namespace: sockets it makes live there.
        /// </summary>
        public T Run<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            var thread = new Thread(() =>
            {
                int fd = open("/var/run/netns/" + Name, 0);
                try
                {
                    if (fd < 0 || setns(fd, CLONE_NEWNET) != 0)
                        throw new InvalidOperationException("cannot enter netns " + Name);
                    result = f();
                }
                catch (Exception e) { error = e; }
                finally { close(fd); }
            });
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
            return result;
        }

        public Process Start(string file, string args, string workDir)
        {
            return Programs.Start("ip", "netns exec " + Name + " " + file + " " + args, workDir);
        }

        public void Dispose()
        {
            Ip("netns del " + Name);
        }

        static void Ip(string args)
        {
            var p = Process.Start(new ProcessStartInfo("ip", args) { UseShellExecute = false });
            p.WaitForExit();
            if (p.ExitCode != 0)
                throw new InvalidOperationException("ip " + args + " failed");
        }
    }
}
