using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    /// <summary>
    /// The response to a Data_DigitalEsnRequest_P25. This packet contains ESN information on a requested radio.
    /// </summary>
    public class Data_DigitalEsnResponse_P25DataPacket : _AddressedDigitalRxPacket
    {
        /// <summary>
        /// Holds the P25 ESN data. The source id comes from the addressed base class.
        /// </summary>
        private ESNData_P25 _ESN_Data;
        public ESNData_P25 ESN_Data
        {
            get { return _ESN_Data; }
            private set { _ESN_Data = value; }
        }

        /// <summary>
        /// The source type and id go to the base class. Only the ESN data is stored here.
        /// </summary>
        public Data_DigitalEsnResponse_P25DataPacket(DigitalIdType source_type, int source_id, ESNData_P25 esn_data) : base(source_type, source_id)
        {
            this.ESN_Data = esn_data;
        }
    }
}
