using System;
using FileLogLib;
using Topshelf;
using System.Diagnostics;
using System.ServiceModel;

namespace TurboProxyService
{
	class Program
	{
		public const String Version = "1.0";

		[STAThread]
		static void Main()
		{
			HostFactory.Run(x =>
			{
				x.Service<StartWcfProxyService>(setupService);

				x.EnableServiceRecovery(rc =>
				{
					// The argument is in minutes; the service restarts once, one minute after a
					// failure.
					rc.RestartService(1); // restart the service after 1 minute
				});

				x.EnableShutdown();

				x.BeforeInstall(() => Debug("Installing " + Version));
				x.BeforeUninstall(() => Debug("Uninstalling " + Version));

				x.SetDescription("TurboVUi_Proxy_Server");
				x.SetDisplayName("TurboVUi_Proxy_Server");
				x.SetServiceName("TurboVUi_Proxy_Server");

				// Running as LocalSystem lets the service bind the fixed UDP ports and the WCF
				// endpoint.
				x.RunAsLocalSystem();
			});
		}

		public static void Debug(string msg)
		{
			Console.WriteLine(msg);
			FileLog.Debug("ProxyService", msg);
		}

		private static void setupService(ServiceConfigurator<StartWcfProxyService> config)
		{
			config.ConstructUsing(name => new StartWcfProxyService());
			config.WhenShutdown(service => service.Shutdown());
			config.WhenStarted(service => service.Start());
			config.WhenStopped(service => service.Stop());
		}


		public class StartWcfProxyService
		{
			private ServiceHost host;

			public void Shutdown()
			{
				Debug("Proxy service shutdown");
			}

			void Debug(string msg)
			{
				Program.Debug(msg);
			}

			public void Start()
			{
				Debug("******************************");
				Debug("Service starting (v" + Version + ")");
				Debug("******************************");

				// The host is handed the instance, so settings load (and the saved proxy is
				// rebuilt) at start, not at the first call.
				host = new ServiceHost(new IpProxyWcfImpl());

				// The endpoint listens on loopback only, which limits configuration to local
				// clients.
				host.AddServiceEndpoint(typeof(WCF_IPProxyService.IProxyService), WCF_IPProxyService.ProxyServiceEndpoint.CreateBinding(), WCF_IPProxyService.ProxyServiceEndpoint.Address);
				host.Open();

				Debug("Proxy service started successfully");
			}

			/// <summary>
			/// The host is left open and the proxy sockets stay bound until the process exits.
			/// </summary>
			public void Stop()
			{
				Debug("Proxy service stopped");
			}

		}

	}
}
