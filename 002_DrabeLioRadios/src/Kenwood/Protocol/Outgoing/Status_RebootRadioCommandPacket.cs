using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// A TX packet to request the radio to reboot.
    /// </summary>
    public class Status_RebootRadioCommandPacket : KenwoodTxPacket
    {
    }
}
