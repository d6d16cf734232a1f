/*
 * Acknowledges a radio enable request with a result code and the radio id it concerns. The nested
 * Serializer, built for the RadioControl module and RadioEnableAck type, uses a fixed five-byte
 * body.
 */
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;



namespace Calviria.Services.RadioControl
{
	public class RadioEnableAck
	{
		private RCPResultCode result;
		private uint radioId;


		public RCPResultCode Result
		{
			get { return this.result; }
			private set { this.result = value; }
		}

		public uint RadioId
		{
			get { return this.radioId; }
			private set { this.radioId = value; }
		}



		public RadioEnableAck(RCPResultCode result, uint radioId)
		{
			this.Result = result;
			this.RadioId = radioId;
		}



		public class Serializer : CalviriaPayloadSerializer<RadioEnableAck>
		{
			public Serializer()
				: base(CalviriaModule.RadioControl, RadioControlPayloadType.RadioEnableAck)
			{
				
			}



			/// <summary>
			/// Writes the result as one byte, then the id as four little-endian bytes; result value
			/// 0 with id 258 gives 00 02 01 00 00.
			/// </summary>
			public override void Serialize(RadioEnableAck obj, Stream stream)
			{
				EndianBinaryWriter bwr = new EndianBinaryWriter(EndianBitConverter.Little, stream);
				bwr.Write((byte)obj.Result);
				bwr.Write(obj.RadioId);
			}



			public override RadioEnableAck Unserialize(Stream stream)
			{
				EndianBinaryReader bwr = new EndianBinaryReader(EndianBitConverter.Little, stream);
				// The read order must match Serialize: result byte first, then the id.
				int tempResult = bwr.ReadByte();
				// The byte is cast to RCPResultCode without checking that it names a defined
				// member.
				RCPResultCode result = (RCPResultCode)((byte)tempResult);

				uint radioId = bwr.ReadUInt32();

				RadioEnableAck packet = new RadioEnableAck(result, radioId);
				return packet;
			}
		}


	}
}
