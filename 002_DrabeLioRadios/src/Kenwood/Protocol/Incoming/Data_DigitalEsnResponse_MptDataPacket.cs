using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    /// <summary>
    /// Represents an incoming ESN data command on a Kenwood radio.
    /// </summary>
    public class Data_DigitalEsnResponse_MptDataPacket : _AddressedDigitalRxPacket
    {
        /// <summary>
        /// The ESN payload is kept alongside the sender's address from the base packet.
        /// </summary>
        public Data_DigitalEsnResponse_MptDataPacket(DigitalIdType source_type, int source_id, ESNData_MPT esn_data)
            : base(source_type, source_id)
        {
            ESN_Data = esn_data;
        }

        #region Properties (Inherited)

        /// <summary>
        /// The ESN data for the packet, with information needed to add the radio to the console's radio list.
        /// </summary>
        public ESNData_MPT ESN_Data { get; private set; }

        #endregion

    }
}
