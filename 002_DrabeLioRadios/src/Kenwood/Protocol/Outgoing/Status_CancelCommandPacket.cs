/*
 * Outgoing command with no fields or data beyond what its base packet supplies.
 */
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Status_CancelCommandPacket : KenwoodTxPacket
    {
        public Status_CancelCommandPacket()
        {
        }
    }
}
