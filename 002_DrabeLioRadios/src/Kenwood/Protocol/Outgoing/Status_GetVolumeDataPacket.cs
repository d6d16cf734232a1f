/*
 * Requests volume data, always with the IncludeNone option its base class sets by default.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Status_GetVolumeDataPacket : _Status_RequestInfoPacket
    {
        public Status_GetVolumeDataPacket() : base()
        {
        }
    }
}
