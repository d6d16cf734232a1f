using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    /// <summary>
    /// This packet is received as a result of an AnalogEsnRequest.
    /// </summary>
    public class Status_ESN_MptDataPacket : KenwoodRxPacket
    {
        /// <summary>
        /// Holds the decoded ESN data. The value is set once in the constructor and is read-only
        /// afterwards.
        /// </summary>
        private ESNData_MPT _ESN_Data;
        public ESNData_MPT ESN_Data
        {
            get { return _ESN_Data; }
            private set { _ESN_Data = value; }
        }

        public Status_ESN_MptDataPacket(ESNData_MPT esn_data)
        {
            this.ESN_Data = esn_data;
        }
    }
}
