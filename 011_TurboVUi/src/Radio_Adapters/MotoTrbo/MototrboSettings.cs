/*
 * Settings holders for the MOTOTRBO adapter: MototrboSettings bundles the connection, zone,
 * text-message and ARS settings that MotoTrboRadio passes to its parts. Properties have private
 * setters, while the port and refresh values are public fields. Their initializers (ports 4007 and
 * 4005, refresh 1) are always overwritten by the constructor arguments.
 */
namespace TurboVUi.Radio_Adapters.MotoTrbo
{
	public class MototrboSettings
	{
		public MototrboConnectionSettings ConnectionSettings { get; private set; }
		public Zone[] Zones { get; private set; }
		public MotoTrboTMSSettings TMSSettings { get; private set; }
		public MotoTrboARSSettings ARSSettings { get; private set; }

		public MototrboSettings(MototrboConnectionSettings connectionSettings, Zone[] zoneAliases, MotoTrboTMSSettings tmsSettings, MotoTrboARSSettings arsSettings)
		{
			ConnectionSettings = connectionSettings;
			Zones = zoneAliases;
			TMSSettings = tmsSettings;
			ARSSettings = arsSettings;
		}
	}

	public class MototrboConnectionSettings
	{
		public int CAINetwork { get; private set; }
		public int CAIGroupNetwork { get; private set; }

		public MototrboConnectionSettings(int cai, int caiGroup)
		{
			CAINetwork = cai;
			CAIGroupNetwork = caiGroup;
		}
	}

	public class MotoTrboTMSSettings
	{
		public ushort Port = 4007;

		public MotoTrboTMSSettings(ushort port)
		{
			Port = port;
		}
	}

	public class MotoTrboARSSettings
	{
		public ushort Port = 4005;
		public int RefreshRate = 1;

		public MotoTrboARSSettings(ushort port, int refreshRate)
		{
			Port = port;
			RefreshRate = refreshRate;
		}
	}
}
