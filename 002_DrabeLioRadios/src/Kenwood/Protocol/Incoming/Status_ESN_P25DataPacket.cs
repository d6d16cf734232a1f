using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;
using DrabeLio.Radios.Kenwood.Models.Received;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
	/// <summary>
	/// Packet containing ESN/ID data.
	/// </summary>
	public class Status_ESN_P25DataPacket : KenwoodRxPacket
	{
		#region Constructors and Destructors

		/// <summary>
		/// Packet containing ID data, including WACN and System ID.
		/// </summary>
		/// <param name="esn_data">ESN/ID Data</param>
		public Status_ESN_P25DataPacket(ESNData_P25 esn_data)
		{
			// The ESN/ID data is stored as given and is read only through the property.
			this.ESN_Data = esn_data;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// ESN/ID Data
		/// </summary>
		public ESNData_P25 ESN_Data { get; private set; }

		#endregion
	}
}
