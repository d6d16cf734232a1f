/*
 * Frames service-layer messages as a header byte, a 16-bit opcode, a 16-bit body length, the body,
 * a one-byte checksum and an end byte. CalviriaServiceSerializerMapper builds a fixed table that
 * ties each message class to an opcode and a per-message serializer, and
 * CalviriaServiceLayerSerializer owns one mapper. Serialize finds the serializer by the payload's
 * exact runtime type, encodes the body, then writes the frame in the byte order chosen by the
 * serializer's MsgHeader. Unserialize picks the byte order from the header byte, finds the
 * serializer by opcode, verifies the checksum and only then decodes the body. Unknown opcodes and
 * checksum mismatches return null, while an unregistered type on the way out throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiscUtil.Conversion;
using MiscUtil.IO;

using Calviria.Services.RadioControl;
using Calviria.Services.TextMessaging;
using Calviria.Services.LocationProtocol;
using Calviria.Services.RadioRegistration;

namespace Calviria.Services
{
	public class CalviriaServiceSerializerMapper
	{
		/// <summary>
		/// One serializer per registered message class, keyed by exact Type, used on the outbound
		/// path.
		/// </summary>
		private readonly Dictionary<Type, IServiceSerializer> typeMap;
		/// <summary>
		/// Serializers keyed by raw opcode for the inbound path. A serializer registered with the
		/// inbound flag appears here twice, under its opcode and under the bit-15 form.
		/// </summary>
		private readonly Dictionary<ushort, IServiceSerializer> opCodeMap;

		public CalviriaServiceSerializerMapper()
		{
			typeMap = new Dictionary<Type, IServiceSerializer>();
			opCodeMap = new Dictionary<ushort, IServiceSerializer>();

			// Every registration needs a fresh type and opcode, because a duplicate makes
			// Dictionary.Add throw and the constructor fail. Many reply opcodes are the request
			// opcode with bit 15 set, e.g. 2113 (0x0841) and 34881 (0x8841), the same rule add
			// applies to inbound mappings.
			add(typeof(CallRequest), (ServiceOpCode)(ushort)2113, new CallRequest.Serializer());
			add(typeof(CallReply), (ServiceOpCode)(ushort)34881, new CallReply.Serializer());
			add(typeof(ChannelStatusOrParamCheck), (ServiceOpCode)(ushort)231, new ChannelStatusOrParamCheck.Serializer());
			add(typeof(ChannelStatusOrParamCheckReply), (ServiceOpCode)(ushort)32999, new ChannelStatusOrParamCheckReply.Serializer());
			add(typeof(ChannelAliasRequest), (ServiceOpCode)(ushort)305, new ChannelAliasRequest.Serializer());
			add(typeof(ChannelAliasReply), (ServiceOpCode)(ushort)33073, new ChannelAliasReply.Serializer());
			add(typeof(RadioIdAndIpQuery), (ServiceOpCode)(ushort)1106, new RadioIdAndIpQuery.Serializer());
			add(typeof(RadioIdAndIpReply), (ServiceOpCode)(ushort)33874, new RadioIdAndIpReply.Serializer());
			add(typeof(RadioMessageQueryRequest), (ServiceOpCode)(ushort)513, new RadioMessageQueryRequest.Serializer());
			add(typeof(RadioMessageQueryReply), (ServiceOpCode)(ushort)33281, new RadioMessageQueryReply.Serializer());
			add(typeof(RadioStatusConfigRequest), (ServiceOpCode)(ushort)4295, new RadioStatusConfigRequest.Serializer());
			add(typeof(RadioStatusConfigReply), (ServiceOpCode)(ushort)32967, new RadioStatusConfigReply.Serializer());
			add(typeof(RadioStatusReport), (ServiceOpCode)(ushort)45256, new RadioStatusReport.Serializer());
			add(typeof(ButtonAndKeyboardOperationRequest), (ServiceOpCode)(ushort)65, new ButtonAndKeyboardOperationRequest.Serializer());
			add(typeof(ButtonAndKeyboardOperationReply), (ServiceOpCode)(ushort)32833, new ButtonAndKeyboardOperationReply.Serializer());
			add(typeof(BroadcastStatusConfigRequest), (ServiceOpCode)(ushort)4297, new BroadcastStatusConfigRequest.Serializer());
			add(typeof(BroadcastStatusConfigReply), (ServiceOpCode)(ushort)32969, new BroadcastStatusConfigReply.Serializer());
			add(typeof(BroadcastTxStatus), (ServiceOpCode)(ushort)47171, new BroadcastTxStatus.Serializer());
			add(typeof(BroadcastRxStatus), (ServiceOpCode)(ushort)47172, new BroadcastRxStatus.Serializer());
			add(typeof(RepeaterBroadcastTxStatus), (ServiceOpCode)(ushort)47173, new RepeaterBroadcastTxStatus.Serializer());
			add(typeof(AnalogBroadcastStatusConfigRequest), (ServiceOpCode)(ushort)6656, new AnalogBroadcastStatusConfigRequest.Serializer());
			add(typeof(AnalogBroadcastStatusConfigReply), (ServiceOpCode)(ushort)35328, new AnalogBroadcastStatusConfigReply.Serializer());
			add(typeof(AnalogBroadcastTxRxStatus), (ServiceOpCode)(ushort)47617, new AnalogBroadcastTxRxStatus.Serializer());
			add(typeof(RadioEnable), (ServiceOpCode)(ushort)2122, new RadioEnable.Serializer());
			add(typeof(RadioEnableAck), (ServiceOpCode)(ushort)34890, new RadioEnableAck.Serializer());
			add(typeof(RadioDisable), (ServiceOpCode)(ushort)2121, new RadioDisable.Serializer());
			add(typeof(RadioDisableAck), (ServiceOpCode)(ushort)34889, new RadioDisableAck.Serializer());
			add(typeof(RadioCheck), (ServiceOpCode)(ushort)2099, new RadioCheck.Serializer());
			add(typeof(RadioCheckAck), (ServiceOpCode)(ushort)34867, new RadioCheckAck.Serializer());
			add(typeof(RemoteMonitor), (ServiceOpCode)(ushort)2100, new RemoteMonitor.Serializer());
			add(typeof(RemoteMonitorAck), (ServiceOpCode)(ushort)34868, new RemoteMonitorAck.Serializer());
			add(typeof(AlertCall), (ServiceOpCode)(ushort)2101, new AlertCall.Serializer());
			add(typeof(AlertCallAck), (ServiceOpCode)(ushort)34869, new AlertCallAck.Serializer());
			add(typeof(ZoneAndChannelOperationRequest), (ServiceOpCode)(ushort)196, new ZoneAndChannelOperationRequest.Serializer());
			add(typeof(ZoneAndChannelOperationReply), (ServiceOpCode)(ushort)32964, new ZoneAndChannelOperationReply.Serializer());
			add(typeof(FunctionEnableDisable), (ServiceOpCode)(ushort)238, new FunctionEnableDisable.Serializer());
			add(typeof(FunctionEnableDisableReply), (ServiceOpCode)(ushort)33006, new FunctionEnableDisableReply.Serializer());
			add(typeof(FunctionStatusCheckRequest), (ServiceOpCode)(ushort)237, new FunctionStatusCheckRequest.Serializer());
			add(typeof(FunctionStatusCheckReply), (ServiceOpCode)(ushort)33005, new FunctionStatusCheckReply.Serializer());
			add(typeof(RadioConnectLoginRequest), (ServiceOpCode)(ushort)202, new RadioConnectLoginRequest.Serializer());
			add(typeof(RadioConnectLoginReply), (ServiceOpCode)(ushort)32970, new RadioConnectLoginReply.Serializer());
			add(typeof(RadioConnectLogoutRequest), (ServiceOpCode)(ushort)203, new RadioConnectLogoutRequest.Serializer());
			add(typeof(RadioConnectLogoutReply), (ServiceOpCode)(ushort)32971, new RadioConnectLogoutReply.Serializer());

			// mapping for repeater
			add(typeof(RadioOnlineRegistrationRequest), (ServiceOpCode)(ushort)3, new RadioOnlineRegistrationRequest.Serializer());
			add(typeof(RadioOnlineRegistrationAnswer), (ServiceOpCode)(ushort)128, new RadioOnlineRegistrationAnswer.Serializer());
			// These flagged serializers also answer to their opcode with bit 15 set: 1 becomes
			// 0x8001, 161 becomes 0x80A1 and 177 becomes 0x80B1.
			add(typeof(RadioOfflineRequest), (ServiceOpCode)(ushort)1, new RadioOfflineRequest.Serializer(), mapSerializerToInbond: true);
			add(typeof(RadioOnlineStatusCheckRequest), (ServiceOpCode)(ushort)2, new RadioOnlineStatusCheckRequest.Serializer());
			add(typeof(RadioOnlineStatusCheckAnswer), (ServiceOpCode)(ushort)130, new RadioOnlineStatusCheckAnswer.Serializer());
			add(typeof(PrivateMessageTransmission), (ServiceOpCode)(ushort)161, new PrivateMessageTransmission.Serializer(), mapSerializerToInbond: true);
			add(typeof(PrivateMessageAck), (ServiceOpCode)(ushort)162, new PrivateMessageAck.Serializer());
			add(typeof(GroupMessageTransmission), (ServiceOpCode)(ushort)177, new GroupMessageTransmission.Serializer(), mapSerializerToInbond: true);
			add(typeof(GroupMessageAck), (ServiceOpCode)(ushort)178, new GroupMessageAck.Serializer());
			add(typeof(StandardLocationImmediateReport), (ServiceOpCode)(ushort)40962, new StandardLocationImmediateReport.Serializer());
			add(typeof(StandardLocationImmediateRequest), (ServiceOpCode)(ushort)40961, new StandardLocationImmediateRequest.Serializer());
			add(typeof(TriggeredLocationReport), (ServiceOpCode)(ushort)49155, new TriggeredLocationReport.Serializer());
			add(typeof(EmergencyLocationReport), (ServiceOpCode)(ushort)45059, new EmergencyLocationReport.Serializer());
			add(typeof(ConditionTriggeredReportingRequest), (ServiceOpCode)(ushort)53249, new ConditionTriggeredReportingRequest.Serializer());
			add(typeof(ConditionTriggeredLocationReportReply), (ServiceOpCode)(ushort)53250, new ConditionTriggeredLocationReportReply.Serializer());
			add(typeof(ConditionTriggeredLocationReport), (ServiceOpCode)(ushort)53251, new ConditionTriggeredLocationReport.Serializer());
		}

		void add(Type type, ServiceOpCode opCode, IServiceSerializer serializer)
		{
			add(type, opCode, serializer, false);
		}

		/// <summary>
		/// Registers the serializer under both keys. With mapSerializerToInbond set, the opcode's
		/// high byte must be zero, and the serializer is also stored under the opcode with bit 15
		/// set; typeMap keeps a single entry.
		/// </summary>
		void add(Type type, ServiceOpCode opCode, IServiceSerializer serializer, bool mapSerializerToInbond)
		{
			ushort opCodeAsUshort = (ushort)opCode;

			typeMap.Add(type, serializer);
			opCodeMap.Add(opCodeAsUshort, serializer);

			if (mapSerializerToInbond) {
				// True when bits 8–15 are clear, as for 161 (0x00A1). An opcode like 40962
				// (0xA002) fails this test and throws below.
				bool opCodeIsOutboundCode = (opCodeAsUshort & (0xFF << 8)) == 0;
				if (!opCodeIsOutboundCode)
					throw new ArgumentException("Mapping inbound message to inbound message makes no sense.");
				if (opCodeIsOutboundCode) {
					ushort inboundOpCode = (ushort)((1 << 15) | opCodeAsUshort);
					opCodeMap.Add(inboundOpCode, serializer);
				}
			}
		}

		/// <summary>
		/// Returns null instead of throwing for an unknown opcode, which Unserialize logs as
		/// unrecognized.
		/// </summary>
		public IServiceSerializer GetSerializerForOpCode (ushort opcode)
		{
			return opCodeMap.ContainsKey (opcode)
				? opCodeMap[opcode]
				: null;
		}

		/// <summary>
		/// Matches the exact type only, so an instance of a derived class is not found.
		/// </summary>
		public IServiceSerializer GetSerializerForType (Type type)
		{
			return typeMap.ContainsKey (type)
				? typeMap[type]
				: null;
		}
	}

	public class CalviriaServiceLayerSerializer
	{
		readonly CalviriaServiceSerializerMapper mapper;

		public CalviriaServiceLayerSerializer ()
		{
			mapper = new CalviriaServiceSerializerMapper ();
		}

		/// <summary>
		/// Writes the frame into a scratch stream and copies out the bytes up to its final
		/// Position.
		/// </summary>
		public byte[] Serialize (object packet)
		{
			if (packet == null)
				throw new ArgumentNullException ("packet");

			byte[] serializedPacket = null;

			using (var stream = new MemoryStream ()) {
				Serialize (packet, stream);
				serializedPacket = new byte[stream.Position];
				stream.Position = 0;
				stream.Read (serializedPacket, 0, serializedPacket.Length);
			}

			return serializedPacket;
		}

		/// <summary>
		/// Reads one frame from bytes[offset .. offset+length-1]. Offset must lie inside the array,
		/// and length must be at least 1 without running past the end; offset 4 in a 10-byte array
		/// allows lengths 1 to 6.
		/// </summary>
		public object Unserialize(byte[] bytes, int offset, int length)
		{
			if(bytes == null)
				throw new ArgumentNullException ("bytes");

			if (offset < 0 || offset >= bytes.Length)
				throw new ArgumentOutOfRangeException ("offset");

			if (length < 1 || length > bytes.Length - offset)
				throw new ArgumentOutOfRangeException ("length");

			var serviceLayerHeader = bytes[offset];
			object payload = null;

			// The stream covers the frame minus its header byte: offset 0 and length 10 give bytes
			// 1 through 9.
			using (var stream = new MemoryStream(bytes, offset + 1, length - 1)) {
				var reader = GetReaderFor ((ServiceCode)serviceLayerHeader, stream);

				var messageBodyHeader = reader.ReadUInt16();
				var messageBodyLength = reader.ReadUInt16();

				var serializer = mapper.GetSerializerForOpCode (messageBodyHeader);

				if (serializer != null) {
					// ReadBytes can return fewer bytes at the end of the stream, so a truncated
					// body is rejected here instead of being decoded.
					var messageBody = reader.ReadBytes(messageBodyLength);
					if (messageBody.Length != messageBodyLength)
						throw new EndOfStreamException ("Message body shorter than its declared length.");

					var checksum = reader.ReadByte();
					var endCode = reader.ReadByte();

					// BitConverter.GetBytes uses host byte order rather than the frame's. A byte
					// sum is the same in any order, so the result still matches the sender's
					// checksum.
					var expectedChecksum = ComputeChecksum (BitConverter.GetBytes (messageBodyLength), BitConverter.GetBytes (messageBodyHeader), messageBody);
					// Only a matching checksum lets the body reach the message serializer;
					// otherwise payload stays null.
					if (checksum == expectedChecksum) {
						using (var payloadStream = new MemoryStream(messageBody)) {
							payload = serializer.UnserializeObject (payloadStream);
						}
					} else {
						CalviriaLogger.Debug("CalviriaServiceLayerSerializer.Unserialize: Checksum mismatch for opcode= 0x" + messageBodyHeader.ToString("X"));
					}
				} else {
					CalviriaLogger.Debug("CalviriaServiceLayerSerializer.Unserialize: Unrecognized opcode= 0x" + messageBodyHeader.ToString("X"));
                    Console.WriteLine("CalviriaServiceLayerSerializer.Unserialize: Unrecognized opcode= 0x" + messageBodyHeader.ToString("X"));
                    // Dumps the whole input array, not just the offset/length slice.
                    Console.WriteLine(String.Join(" ", bytes.Select(s => s.ToString("X"))));
				}
			}

			return payload;
		}

		/// <summary>
		/// Only RadioControlProtocol frames are read little-endian; every other service code is
		/// read big-endian.
		/// </summary>
		private EndianBinaryReader GetReaderFor (ServiceCode serviceCode, Stream stream)
		{
			if (serviceCode == ServiceCode.RadioControlProtocol)
				return new EndianBinaryReader (new LittleEndianBitConverter (), stream);

			return new EndianBinaryReader (new BigEndianBitConverter (), stream);
		}

		/// <summary>
		/// Outbound counterpart of GetReaderFor, keyed on the serializer's MsgHeader instead of a
		/// ServiceCode: the value 2 selects little-endian.
		/// </summary>
		private EndianBitConverter GetBitConverterFor (IServiceSerializer header)
		{
			if (header.MsgHeader == 2) {
				return new LittleEndianBitConverter ();
			}

			return new BigEndianBitConverter ();
		}

		/// <summary>
		/// Throws for any unregistered type, so Serialize fails instead of producing a frame.
		/// </summary>
		private IServiceSerializer GetSerializerFor (object payload)
		{
			var serializer = mapper.GetSerializerForType (payload.GetType ());
			if (serializer == null)
				throw new ArgumentException ("No serializer for type " + payload.GetType ());
			return serializer;
		}

		/// <summary>
		/// Adds every byte of every array modulo 256, inverts the sum and adds 0x33, wrapping
		/// again. For example, length 2, opcode 0x0041 and body 01 02 sum to 0x46; ~0x46 is 0xB9,
		/// and 0xB9 + 0x33 gives 0xEC.
		/// </summary>
		private byte ComputeChecksum (params byte[][] payload)
		{
			byte checksum = 0;

			foreach(var bytes in payload)
				foreach(var b in bytes)
					checksum += b;

			checksum = (byte)~checksum;
			checksum += 0x33;
		
			return checksum;
		}

		/// <summary>
		/// Encodes the body into a scratch stream so its length is known before the frame header is
		/// written.
		/// </summary>
		private byte[] SerializePayload (IServiceSerializer serializer, Object obj)
		{
			byte[] serializedPayload = null;

			using (var stream = new MemoryStream()) {
				serializer.SerializeObject (obj, stream);
				serializedPayload = new byte[stream.Position];
				stream.Position = 0;
				stream.Read (serializedPayload, 0, serializedPayload.Length);
			}

			return serializedPayload;
		}
	
		public void Serialize(object payload, Stream stream)
		{
			if (payload == null)
				throw new ArgumentNullException ("packet");

			if (stream == null)
				throw new ArgumentNullException ("stream");

			var serializer = GetSerializerFor (payload);

			var serializedPayload = SerializePayload(serializer, payload);

			// The body length must fit the 16-bit length field.
			if (serializedPayload.Length > UInt16.MaxValue)
				throw new ArgumentException ("payload too big. Must be less than " + UInt16.MaxValue);

			var bitConverter = GetBitConverterFor(serializer);
			var payloadLengthBytes = bitConverter.GetBytes((UInt16)serializedPayload.Length);
			var messageTypeOpCode = bitConverter.GetBytes(serializer.OpCode);
			// Covers length, opcode and body, the same fields Unserialize checks; the header byte
			// and end byte are left out.
			var checksum = ComputeChecksum (payloadLengthBytes, messageTypeOpCode, serializedPayload);

			// Field order must match what Unserialize reads: header, opcode, length, body,
			// checksum, end byte.
			var writer = new EndianBinaryWriter (bitConverter, stream);
			writer.Write (serializer.MsgHeader);
			writer.Write (serializer.OpCode);
			writer.Write ((UInt16)serializedPayload.Length);
			writer.Write (serializedPayload);
			writer.Write (checksum);
			writer.Write (serializer.MessageEnd);
		}
	}
}
