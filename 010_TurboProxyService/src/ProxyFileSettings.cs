/*
 * Defines the settings read and written through the FileSettingsSerializer base: a radio type, the
 * Calviria repeater and second gateway addresses as text, and the timeslot. The defaults mean no
 * proxy, empty addresses and slot 1.
 */
using CustomSerializer;
using WCF_IPProxyService;

namespace TurboProxyService
{
	public enum RadioType : byte
	{
		None = 0x00,
		CalviriaRepeater = 0x01
	}

	public class ProxyFileSettings : CustomSerializer.FileSettingsSerializer
	{
		public RadioType RadioType;

		public CalviriaFileSettings CalviriaSettings;

		public ProxyFileSettings()
		{
			RadioType = RadioType.None;
			CalviriaSettings = new CalviriaFileSettings();
		}
	}

	public class CalviriaFileSettings
	{

		public string CalviriaRepeaterIp;
		public string SecondGatewayIp;
		public CalviriaProxySlot slot;

		public CalviriaFileSettings()
		{
			CalviriaRepeaterIp = "";
			SecondGatewayIp = "";
			slot = CalviriaProxySlot.Slot1;
		}
	}

}
