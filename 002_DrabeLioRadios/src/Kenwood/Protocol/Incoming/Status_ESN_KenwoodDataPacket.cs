/*
 * Wraps an ESNData_Kenwood value as a received packet. The data is set once in the constructor and
 * exposed read-only.
 */
using DrabeLio.Radios.Kenwood.Models.Received;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
	public class Status_ESN_KenwoodDataPacket : KenwoodRxPacket
	{
		private ESNData_Kenwood _esnData;

		public Status_ESN_KenwoodDataPacket(ESNData_Kenwood esn_data)
		{
			ESN_Data = esn_data;
		}
		
		public ESNData_Kenwood ESN_Data
		{
			get { return _esnData; }
			private set { _esnData = value; }
		}
	}
}
