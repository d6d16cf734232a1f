/*
 * Incoming packet carrying an ESNData_Nexedge value, set once by the constructor and exposed
 * read-only through ESN_Data.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Status_ESN_NexedgeDataPacket
        : KenwoodRxPacket
    {
        public Status_ESN_NexedgeDataPacket(ESNData_Nexedge esn_data)
        {
            this.ESN_Data = esn_data;
        }

        ESNData_Nexedge esn_data;
        public ESNData_Nexedge ESN_Data
        {
            get { return esn_data; }
            private set { esn_data = value; }
        }
    }
}
