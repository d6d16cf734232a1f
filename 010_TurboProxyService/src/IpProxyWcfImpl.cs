/*
 * Serves the WCF proxy-configuration contract and keeps the running Calviria proxy in step with a
 * settings file. On construction it reads proxy_settings.txt. If the saved radio type is the
 * Calviria repeater and both saved addresses parse, it rebuilds that proxy; otherwise it runs
 * none. Each ConfigureCalviriaProxy call tears down the current proxy, builds a new one and writes
 * its arguments back to the file, so the next start restores the last configuration.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Net;
using System.IO;
using FileLogLib;
using WCF_IPProxyService;

namespace TurboProxyService
{
	/// <summary>
	/// Single instance: every client shares one proxy and one settings object.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class IpProxyWcfImpl : WCF_IPProxyService.IProxyService
	{
		public const string LogFileName = "ProxyService";

		/// <summary>
		/// Null until the first ConfigureCalviriaProxy; after that it refers to the most recently
		/// built manager.
		/// </summary>
		CalviriaRepeaterUdpProxyManager calviriaUDPProxy;

		private readonly ProxyFileSettings settings;

		public IpProxyWcfImpl()
		{
			settings = new ProxyFileSettings();
			settings.SetFilename(SettingsFileName);

			LoadSettings();
		}

		private void LoadSettings()
		{
			settings.LoadSettings();

			// Only a saved Calviria configuration is restored; any other radio type leaves no
			// proxy running.
			if (settings.RadioType == RadioType.CalviriaRepeater)
			{
				IPAddress repeaterIp = IPAddress.None;
				IPAddress gwIp = IPAddress.None;

				bool parsedRepeater = IPAddress.TryParse(settings.CalviriaSettings.CalviriaRepeaterIp, out repeaterIp);
				bool parsedSecondGw = IPAddress.TryParse(settings.CalviriaSettings.SecondGatewayIp, out gwIp);

				if (parsedRepeater && parsedSecondGw)
				{
					// set up the Calviria repeater proxy
					ConfigureCalviriaProxy(settings.CalviriaSettings.slot, repeaterIp, gwIp);
				}
				else
				{
					Debug("failed to read a Calviria settings ip: " + settings.CalviriaSettings.CalviriaRepeaterIp + " " + settings.CalviriaSettings.SecondGatewayIp);
					DisableAllProxies();
				}
			}
			else
			{
				DisableAllProxies();
			}

		}

		private string SettingsFileName
		{
			get
			{
				string dir = "";
				string file = "proxy_settings.txt";
				// Path.Combine with an empty directory returns the bare file name, so the file is
				// resolved against the process's current directory.
				return Path.Combine(dir, file);
			}
		}

		/// <summary>
		/// Writes each message to both the ProxyService file log and the console.
		/// </summary>
		void Debug(string msg)
		{
			FileLog.Debug(LogFileName, msg);
			Console.WriteLine(msg);
		}

		void DisposeCalviriaProxy()
		{
			if (calviriaUDPProxy != null)
			{
				Debug("Disposing old Calviria proxy");
				calviriaUDPProxy.Dispose();
			}
		}

		#region IProxyService

		public void DisableAllProxies()
		{
			// Not under the lock that ConfigureCalviriaProxy takes, so it can run alongside a
			// reconfiguration.
			DisposeCalviriaProxy();
			Debug("Running no proxy.");
		}

		public void ConfigureCalviriaProxy(CalviriaProxySlot slot, IPAddress repeaterIp, IPAddress secondGWIp)
		{
			// Serialises reconfigurations on this single shared instance, so concurrent calls from
			// different clients build and save one after another.
			lock (this)
			{
				// The old sockets are disposed first because the new manager opens sockets on the
				// same fixed port numbers.
				DisposeCalviriaProxy();

				Debug("Create Calviria proxy. Local Forward " + slot + ", Repeater IP = " + repeaterIp + ", GW2 = " + secondGWIp);

				calviriaUDPProxy = new CalviriaRepeaterUdpProxyManager(slot, repeaterIp, secondGWIp);

				Debug("Running Calviria proxy.");

				// Settings are saved only after the new manager was built without throwing.
				SaveCalviriaSettings(slot, repeaterIp, secondGWIp);
			}
		}

		void SaveCalviriaSettings(CalviriaProxySlot slot, IPAddress repeaterIp, IPAddress secondGwIp)
		{
			string ip1 = repeaterIp == null ? "0.0.0.0" : repeaterIp + "";
			string ip2 = secondGwIp == null ? "0.0.0.0" : secondGwIp + "";

			settings.CalviriaSettings.CalviriaRepeaterIp = ip1;
			settings.CalviriaSettings.SecondGatewayIp = ip2;
			settings.CalviriaSettings.slot = slot;
			// Setting the radio type here is what makes LoadSettings restore this proxy on the
			// next start.
			settings.RadioType = RadioType.CalviriaRepeater;
			settings.SaveSettings();
		}
		#endregion
	}
}
