using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models.Received;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
	/// <summary>
	/// Request to set radio volume to a specified level.
	/// </summary>
	public class Status_SetVolumePacket : KenwoodTxPacket
	{
		/// <summary>
		/// Request to set the audio volume to a specified value.
		/// </summary>
		/// <param name="volume">Volume level. Valid values are 0 - 31.</param>
		public Status_SetVolumePacket(int volume)
		{
			// The range check runs before any data is stored, so a rejected packet never holds a
			// volume; for example 32 throws.
			if (volume < 0 || volume > 31) throw new KenwoodPacketErrorException("Invalid value for Volume. Volume can only be between 0 and 31.");
			// A placeholder slot is added first so the Volume setter can write to index 0.
			this.Data.Add(-1);
			this.Volume = volume;
		}

		/// <summary>
		/// Volume level.
		/// </summary>
		public int Volume
		{
			get { return (int)this.Data[0]; }
			private set { this.Data[0] = (object)value; }
		}
	}
}
