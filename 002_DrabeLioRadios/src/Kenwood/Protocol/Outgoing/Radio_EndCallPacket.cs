using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to send the radio a request to end a voice call.
    /// </summary>
    public class Radio_EndCallPacket : KenwoodTxPacket
    {
    }
}
