using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to request the radio to send the current channel name.
    /// </summary>
    public class Channel_GetNamePacket : _Status_RequestInfoPacket
    {
    }
}
