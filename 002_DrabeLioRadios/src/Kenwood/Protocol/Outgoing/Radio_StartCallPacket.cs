using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to send the radio a request to start a voice call.
    /// </summary>
    public class Radio_StartCallPacket : KenwoodTxPacket
    {
    }
}
