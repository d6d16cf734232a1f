/*
 * Outgoing request for the ESN data of a single unit, addressed by digital unit ID.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Data_RequestDigitalEsnDataPacket
        : _TargetedDigitalTxPacket
    {
        public Data_RequestDigitalEsnDataPacket(int target_id, DataTypes.EsnTypeCode esn_type)
            : base(DigitalIdType.Unit, target_id)
        {
            // ESN_Type reads and writes Data[2], so this entry must exist before the setter runs;
            // esn_type then replaces it.
            Data.Add(EsnTypeCode.Kenwood);

            ESN_Type = esn_type;
        }

        public DataTypes.EsnTypeCode ESN_Type
        {
            get { return (EsnTypeCode)Data[2]; }
            private set { Data[2] = value; }
        }
    }
}
