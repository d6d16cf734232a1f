using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;
using DrabeLio.Radios.Kenwood.Models.Received;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
	/// <summary>
	/// Returns data regarding a specified fleet-subfleet id combination.
	/// </summary>
	public class Data_EsnDataResponsePacket : _AddressedRxPacket
	{
		#region Constructors and Destructors

		/// <summary>
		/// Returns data regarding a specified fleet-subfleet id combination.
		/// </summary>
		/// <param name="source_fleet">Source Fleet ID</param>
		/// <param name="source_id">Source ID</param>
		/// <param name="esn_data">Data regarding fleet ID</param>
		public Data_EsnDataResponsePacket(int source_fleet, int source_id, ESNData_Kenwood esn_data)
			: base(source_fleet, source_id)
		{
			// The ESN data is stored as given, with no check made here.
			this.ESN_Data = esn_data;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Data regarding fleet ID
		/// </summary>
		public ESNData_Kenwood ESN_Data { get; private set; }

		#endregion
	}
}
