/*
 * Carries a Nexedge ESN response from a digital sender. Source type and id go to
 * _AddressedDigitalRxPacket, and the ESN data is set once through a private setter.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;
using DrabeLio.Radios.Kenwood.Models.Received;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
	public class Data_DigitalEsnResponse_NexedgeDataPacket : _AddressedDigitalRxPacket
	{
		private ESNData_Nexedge _esnData;

		public Data_DigitalEsnResponse_NexedgeDataPacket(
            DigitalIdType source_type, int source_id, ESNData_Nexedge esn_data) :
			base(source_type, source_id)
		{
			ESN_Data = esn_data;
		}
		
		public ESNData_Nexedge ESN_Data
		{
			get { return _esnData; }
			private set { _esnData = value; }
		}
	}
}
