namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	/// <summary>
	/// Disables the radio keypad.
	/// </summary>
	public class StatusReport_DisableKeysPacket : KenwoodTxPacket
	{
	}
}
