/*
 * Sends raw incoming bytes to one decoder from a fixed list. Decode asks each decoder in list
 * order whether it can decode the data and passes the data to the first that says yes.
 * CanDecodeData runs the same scan but only reports whether any decoder matched.
 */
using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing
{
	public class KenwoodPacketDecoderList
	{
		/// <summary>
		/// List order sets priority: when two decoders accept the same bytes, the earlier one wins,
		/// so reordering entries can change which packet type comes back.
		/// </summary>
		private List<KenwoodPacketDecoder> decoders = new List<KenwoodPacketDecoder>()
		{
			new Channel_SystemModeDecoder(),
			new Radio_GroupCallDecoder(),
			new Radio_StateChangeDecoder(),
			new Radio_IndividualCallDecoder(),
			new Radio_DigitalSelectiveCallDecoder(),
			new Radio_CallerIdDecoder(),
			new Radio_DigitalCallerIdDecoder(),
			new Data_TextMessageOrEsnResponseDecoder(),
			new Data_StatusMessageDecoder(),
			new Data_DigitalTextMessageDecoder(),
			new Data_DigitalStatusMessageDecoder(),
			new Data_DigitalEsnResponseDecoder(),
			new TransceiverStatus_KeyConditionDecoder(),
			new TransceiverStatus_DisplayInfoDecoder(),
			new TransceiverStatus_DisplayTextDecoder(),
			new TransceiverStatus_RSSIDecoder(),
			new TransceiverStatus_ChannelNumberDecoder(),
			new TransceiverStatus_ChannelNameDecoder(),
			new TransceiverStatus_VolumeInfoDecoder(),
			new TransceiverStatus_EsnDecoder(),
			new Radio_ExternalPttNotificationDecoder(),
			new Gps_ResponseDecoder()
		};
		
		/// <summary>
		/// Throws KenwoodDecodeErrorException when no decoder matches. It also throws when the
		/// matching decoder returns null, since both cases leave packet null. Later decoders are
		/// not tried after the first match.
		/// </summary>
		public KenwoodRxPacket Decode(byte[] data)
		{
			KenwoodRxPacket packet = null;
			foreach(KenwoodPacketDecoder decoder in decoders)
			{
				if(decoder.CanDecodeData(data))
				{
					packet = decoder.Decode(data);
					break;
				}
			}
			
			if(packet != null)
				return packet;
			else
				throw new KenwoodDecodeErrorException("Unable to decode packet.");
		}
		
		/// <summary>
		/// Calls no decoder's Decode, so callers can test data before Decode and avoid the
		/// exception.
		/// </summary>
		public bool CanDecodeData(byte[] data)
		{
			bool return_value = false;
			foreach(KenwoodPacketDecoder decoder in decoders)
			{
				if(decoder.CanDecodeData(data))
				{
					return_value = true;
					break;
				}
			}
			
			return return_value;
		}
	}
}
