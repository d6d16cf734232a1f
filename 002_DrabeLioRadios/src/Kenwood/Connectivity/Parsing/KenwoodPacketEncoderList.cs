/*
 * Sends outgoing packets to one encoder from a fixed list. Encode asks each encoder in list order
 * whether it can encode the packet and uses the first that says yes. CanEncodeData runs the same
 * scan and only reports whether a match exists.
 */
using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing
{
	public class KenwoodPacketEncoderList
	{
		private List<KenwoodPacketEncoder> encoders = new List<KenwoodPacketEncoder>()
		{
			new RadioCommandEncoder(),
			new RadioFollowSettingsCommandEncoder(),
			new DigitalStartSelectiveCallEncoder(),
			new KeyCommandEncoder(),
			new GoToChannelCommandEncoder(),
			new TransceiverStatusRequestEncoder(),
			new DigitalCommandEncoder(),
			new DataCommandEncoder(),
			new AutoReportToggleEncoder(),
			new StatusReportEnableEncoder(),
			new StatusReportDisableEncoder(),
			new VolumeCommandEncoder(),
			new RemoteCommandEncoder(),
			new DigitalRemoteCommandEncoder(),
			new CancelCommandEncoder(),
			new GpsCommandEncoder(),
			new DigitalGpsCommandEncoder()
		};
		
		/// <summary>
		/// Throws KenwoodEncodeErrorException when no encoder matches, or when the matching encoder
		/// returns null. The scan stops at the first match, so list order decides between encoders
		/// that accept the same packet.
		/// </summary>
		public byte[] Encode(KenwoodTxPacket packet)
		{
			byte[] return_value = null;
			foreach(KenwoodPacketEncoder encoder in encoders)
			{
				if(encoder.CanEncodePacket(packet))
				{
					return_value = encoder.Encode(packet);
					break;
				}
			}

			if(return_value != null)
				return return_value;
			else
				throw new KenwoodEncodeErrorException("Unable to encode packet.");
		}
		
		/// <summary>
		/// Runs the same CanEncodePacket scan as Encode without encoding anything, so a true here
		/// means Encode will find an encoder.
		/// </summary>
		public bool CanEncodeData(KenwoodTxPacket packet)
		{
			bool return_value = false;
			
			foreach(KenwoodPacketEncoder encoder in encoders)
			{
				if(encoder.CanEncodePacket(packet))
				{
					return_value = true;
					break;
				}
			}
			
			return return_value;
		}
	}
}
