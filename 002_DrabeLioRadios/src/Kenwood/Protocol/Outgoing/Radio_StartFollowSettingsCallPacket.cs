namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	/// <summary>
	/// Request for the radio to place a call according to the settings dictated in the channel configuration.
	/// </summary>
	public class Radio_StartFollowSettingsCallPacket : KenwoodTxPacket
	{
	}
}
