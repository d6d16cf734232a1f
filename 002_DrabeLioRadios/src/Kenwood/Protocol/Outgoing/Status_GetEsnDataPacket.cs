/*
 * An outgoing ESN-data request whose payload is a single element holding the ESN type, which
 * defaults to Kenwood. The chained constructor adds that element first, so the EsnType setter can
 * overwrite Data[0].
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	public class Status_GetEsnDataPacket : KenwoodTxPacket
	{
		public Status_GetEsnDataPacket()
		{
			Data.Add(EsnTypeCode.Kenwood);
		}

		public Status_GetEsnDataPacket(EsnTypeCode esn_type)
			: this()
		{
			this.EsnType = esn_type;
		}

		public EsnTypeCode EsnType
		{
			get { return (EsnTypeCode)Data[0]; }
			private set { Data[0] = value; }
		}
	}
}
