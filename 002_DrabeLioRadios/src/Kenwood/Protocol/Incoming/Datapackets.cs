/*
 * Two received digital packet types, each built once from decoded values: a text message carrying
 * source and target addresses, and a radio alias carrying only the source, with the addressing
 * handed to the base classes.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Data_DigitalTextMessagePacket : BasePackets._TargetedAddressedDigitalRxPacket
    {
        public Data_DigitalTextMessagePacket(DigitalIdType source_type, int source_id, DigitalIdType target_type, int target_id, string message) :
            base(source_type, source_id, target_type, target_id)
        {
            // Stored exactly as passed, with no null or length check.
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class Data_DigitalRadioAliasPacket : BasePackets._AddressedDigitalRxPacket
    {

        public Data_DigitalRadioAliasPacket(DigitalIdType source_type, int source_id, string alias) :
            base(source_type, source_id)
        {
            // As with Message, the alias is kept unchanged and only this constructor sets it.
            Alias = alias;
        }

        public string Alias { get; private set; }

    }
}
