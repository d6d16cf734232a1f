// Stand-in for the Topshelf service host (not served here), with the calls 010 and 011 make.
// HostFactory.Run builds the service, starts it, waits for Ctrl+C or SIGTERM, then stops it.
// Installing as a Windows service is not available here.
using System;
using Mono.Unix;
using Mono.Unix.Native;
using Topshelf.Runtime;

namespace Topshelf
{
    public static class HostFactory
    {
        /// <summary>
        /// Returns nothing; Topshelf's HostFactory.Run returns a TopshelfExitCode.
        /// </summary>
        public static void Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            string[] args = Environment.GetCommandLineArgs();
            foreach (string verb in new[] { "install", "uninstall" })
            {
                if (Array.IndexOf(args, verb) > 0)
                {
                    // The install and uninstall verbs only print a note and return here; Topshelf
                    // registers or removes a Windows service for them.
                    Console.WriteLine(verb + ": installing as a service is not available here.");
                    return;
                }
            }
            host.Runner.Start(new HostSettings { ServiceName = host.ServiceName });
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
            host.Runner.Stop();
        }
    }

    public class HostConfigurator
    {
        internal IServiceRunner Runner;
        internal string ServiceName;

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            Runner = service;
        }

        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure) { configure(new ServiceRecoveryConfigurator()); }
        public void EnableShutdown() { }
        public void BeforeInstall(Action action) { }
        public void BeforeUninstall(Action action) { }
        public void SetDescription(string description) { }
        public void SetDisplayName(string name) { }
        public void SetServiceName(string name) { ServiceName = name; }
        public void RunAsLocalSystem() { }
    }

    public class ServiceRecoveryConfigurator
    {
        public void RestartService(int delayInMinutes) { }
    }

    internal interface IServiceRunner
    {
        void Start(HostSettings settings);
        void Stop();
    }

    public class ServiceConfigurator<T> : IServiceRunner where T : class
    {
        Func<HostSettings, T> factory;
        Action<T> started, stopped;
        T service;

        public void ConstructUsing(Func<HostSettings, T> factory) { this.factory = factory; }
        public void WhenStarted(Action<T> action) { started = action; }
        public void WhenStopped(Action<T> action) { stopped = action; }
        public void WhenShutdown(Action<T> action) { }

        void IServiceRunner.Start(HostSettings settings)
        {
            service = factory(settings);
            started(service);
        }

        void IServiceRunner.Stop()
        {
            stopped(service);
        }
    }
}

namespace Topshelf.Runtime
{
    public class HostSettings
    {
        public string ServiceName { get; set; }
    }
}
