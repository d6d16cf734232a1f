/*
 * Defines the request and reply bodies for radio-control channel status, channel alias, stored
 * message, zone and channel, and function on/off messages. Each class nests a Serializer that
 * gives its base the RadioControl module and one opcode, then turns the object into bytes on a
 * stream and back. Serialize and Unserialize must mirror each other byte for byte, because nothing
 * in a body marks where one field ends. Multi-byte numbers go through MiscUtil little-endian
 * writers and readers, and single bytes are sometimes written straight to the stream. Enum bytes
 * are cast back with no range check, so a byte with no named member is kept as an unnamed enum
 * value.
 */
using System.IO;
using System.Text;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    /// <summary>
    /// Asks for one channel status or parameter: the target as one byte.
    /// </summary>
    public class ChannelStatusOrParamCheck
    {
        /// <summary>
        /// Sent as its numeric value cast to a single byte, so the enum's member values are the
        /// wire values.
        /// </summary>
        public ChannelStatusOrParamCheckTarget Target { get; private set; }

        public ChannelStatusOrParamCheck(ChannelStatusOrParamCheckTarget target)
        {
            Target = target;
        }

        public class Serializer : CalviriaPayloadSerializer<ChannelStatusOrParamCheck>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.ChannelStatusOrParamCheck) { }

            public override void Serialize(ChannelStatusOrParamCheck obj, Stream stream)
            {
                // The whole body is this one byte, with no length prefix or padding.
                stream.WriteByte((byte)obj.Target);
            }

            public override ChannelStatusOrParamCheck Unserialize(Stream stream)
            {
                // A byte with no matching member of the enum is kept as that number rather than
                // rejected.
                return new ChannelStatusOrParamCheck((ChannelStatusOrParamCheckTarget)new EndianBinaryReader(EndianBitConverter.Little, stream).ReadByte());
            }
        }
    }

    /// <summary>
    /// The result byte (0x00 success), the target byte, then the value, 4 bytes little-endian.
    /// </summary>
    public class ChannelStatusOrParamCheckReply
    {
        public bool Success { get; private set; }
        public ChannelStatusOrParamCheckTarget Target { get; private set; }
        public uint Value { get; private set; }

        public ChannelStatusOrParamCheckReply(bool success, ChannelStatusOrParamCheckTarget target, uint value)
        {
            Success = success;
            Target = target;
            Value = value;
        }

        public class Serializer : CalviriaPayloadSerializer<ChannelStatusOrParamCheckReply>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.ChannelStatusOrParamCheckReply) { }

            public override void Serialize(ChannelStatusOrParamCheckReply obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                // Success is written as 0x00 and failure always as 0x01. On reading, any non-zero
                // byte counts as failure, so a failure code other than 0x01 cannot be told apart
                // once read.
                writer.Write((byte)(obj.Success ? 0x00 : 0x01));
                writer.Write((byte)obj.Target);
                // The uint takes 4 bytes, low byte first; for example Success true, target 2 and
                // value 0x01020304 give the 6-byte body 00 02 04 03 02 01.
                writer.Write(obj.Value);
            }

            public override ChannelStatusOrParamCheckReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var success = reader.ReadByte() == 0x00;
                var target = (ChannelStatusOrParamCheckTarget)reader.ReadByte();
                // The reads run in write order (result, target, value); reordering them would
                // shift every field by the other fields' widths.
                return new ChannelStatusOrParamCheckReply(success, target, reader.ReadUInt32());
            }
        }
    }

    /// <summary>
    /// Answers ChannelAliasRequest with its layout, the result byte (0x00 success) in place of the
    /// operation: zone and channel 2 bytes each little-endian, then the alias in 32 bytes of
    /// UTF-16LE, zero-padded.
    /// </summary>
    public class ChannelAliasReply
    {
        public bool Success { get; private set; }
        public ushort ZoneNumber { get; private set; }
        public ushort ChannelNumber { get; private set; }
        public string ChannelName { get; private set; }

        public ChannelAliasReply(bool success, ushort zoneNumber, ushort channelNumber, string channelName)
        {
            Success = success;
            ZoneNumber = zoneNumber;
            ChannelNumber = channelNumber;
            ChannelName = channelName;
        }

        public class Serializer : CalviriaPayloadSerializer<ChannelAliasReply>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.ChannelAliasReply) { }

            public override void Serialize(ChannelAliasReply obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                writer.Write((byte)(obj.Success ? 0x00 : 0x01));
                writer.Write(obj.ZoneNumber);
                writer.Write(obj.ChannelNumber);
                // A new array is all zeros, so whatever the name does not fill stays as NUL
                // padding and the field is always exactly 32 bytes.
                var name = new byte[32];
                // Encoding.Unicode is UTF-16LE at 2 bytes per char, so at most 16 chars fit the 32
                // bytes and longer names are cut to their first 16; for example "CH-1" fills 8
                // bytes and leaves 24 zero bytes. ChannelName must not be null, since its Length
                // is read.
                Encoding.Unicode.GetBytes(obj.ChannelName, 0, System.Math.Min(obj.ChannelName.Length, 16), name, 0);
                writer.Write(name);
            }

            public override ChannelAliasReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var success = reader.ReadByte() == 0x00;
                var zone = reader.ReadUInt16();
                var channel = reader.ReadUInt16();
                // All 32 bytes are decoded and TrimEnd strips the NUL padding, so a name that
                // really ends in NUL chars loses them, while a NUL in the middle stays.
                var name = Encoding.Unicode.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                return new ChannelAliasReply(success, zone, channel, name);
            }
        }
    }

    /// <summary>
    /// Asks the radio for its id or its IP: the target as one byte (see RadioIdAndIpReply).
    /// </summary>
    public class RadioIdAndIpQuery
    {
        /// <summary>
        /// The implicit values are RadioID = 0 and RadioIP = 1, and those numbers are the bytes
        /// sent, so reordering the members changes the wire format.
        /// </summary>
        public enum Target : byte
        {
            RadioID,
            RadioIP
        }

        public Target QueryTarget { get; private set; }

        public RadioIdAndIpQuery(Target target)
        {
            QueryTarget = target;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioIdAndIpQuery>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.RadioIpAndIdQuery) { }

            public override void Serialize(RadioIdAndIpQuery obj, Stream stream)
            {
                // One byte, the numeric value of QueryTarget.
                stream.WriteByte((byte)obj.QueryTarget);
            }

            public override RadioIdAndIpQuery Unserialize(Stream stream)
            {
                // Unknown bytes become unnamed Target values rather than failing.
                return new RadioIdAndIpQuery((Target)new EndianBinaryReader(EndianBitConverter.Little, stream).ReadByte());
            }
        }
    }

    /// <summary>
    /// Asks for one of the radio's stored messages: its number as one byte.
    /// </summary>
    public class RadioMessageQueryRequest
    {
        /// <summary>
        /// A raw message number with no enum, so any value from 0 to 255 is passed through
        /// unchanged.
        /// </summary>
        public byte Target { get; private set; }

        public RadioMessageQueryRequest(byte target)
        {
            Target = target;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioMessageQueryRequest>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.RadioMessageQueryRequest) { }

            public override void Serialize(RadioMessageQueryRequest obj, Stream stream)
            {
                // The body is exactly this one byte.
                stream.WriteByte(obj.Target);
            }

            public override RadioMessageQueryRequest Unserialize(Stream stream)
            {
                return new RadioMessageQueryRequest(new EndianBinaryReader(EndianBitConverter.Little, stream).ReadByte());
            }
        }
    }

    /// <summary>
    /// The result byte (0x00 success), the message number, then the rest of the body as it came.
    /// </summary>
    public class RadioMessageQueryReply
    {
        public bool Success { get; private set; }
        public byte Target { get; private set; }
        public byte[] Data { get; private set; }

        public RadioMessageQueryReply(bool success, byte target, byte[] data)
        {
            Success = success;
            Target = target;
            Data = data;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioMessageQueryReply>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.RadioMessageQueryReply) { }

            public override void Serialize(RadioMessageQueryReply obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                writer.Write((byte)(obj.Success ? 0x00 : 0x01));
                writer.Write(obj.Target);
                // Data goes out with no length prefix; the reader recovers its length from where
                // the stream ends.
                writer.Write(obj.Data);
            }

            public override RadioMessageQueryReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var success = reader.ReadByte() == 0x00;
                var target = reader.ReadByte();
                // Reading Length and Position needs a stream that supports them. Everything left
                // after the two header bytes becomes Data, so a body of exactly two bytes gives an
                // empty array.
                return new RadioMessageQueryReply(success, target, reader.ReadBytes((int)(stream.Length - stream.Position)));
            }
        }
    }

    /// <summary>
    /// Sets or reads the current zone and channel: the operation byte, then zone and channel,
    /// 2 bytes each little-endian, as in ChannelAliasRequest.
    /// </summary>
    public class ZoneAndChannelOperationRequest
    {
        /// <summary>
        /// The implicit values Set = 0 and Read = 1 are the operation bytes on the wire.
        /// </summary>
        public enum Operation : byte
        {
            Set,
            Read
        }

        public Operation ZoneChannelOperation { get; private set; }
        public ushort Zone { get; private set; }
        public ushort Channel { get; private set; }

        public ZoneAndChannelOperationRequest(Operation operation, ushort zone, ushort channel)
        {
            ZoneChannelOperation = operation;
            Zone = zone;
            Channel = channel;
        }

        public class Serializer : CalviriaPayloadSerializer<ZoneAndChannelOperationRequest>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.ZoneAndChannelOperationRequest) { }

            public override void Serialize(ZoneAndChannelOperationRequest obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                writer.Write((byte)obj.ZoneChannelOperation);
                // Each ushort takes 2 bytes, low byte first; for example Read, zone 3 and channel
                // 258 give 01 03 00 02 01.
                writer.Write(obj.Zone);
                writer.Write(obj.Channel);
            }

            public override ZoneAndChannelOperationRequest Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var operation = (Operation)reader.ReadByte();
                var zone = reader.ReadUInt16();
                // Zone is read into a local first, so the two 2-byte fields are consumed in wire
                // order, zone then channel.
                return new ZoneAndChannelOperationRequest(operation, zone, reader.ReadUInt16());
            }
        }
    }

    /// <summary>
    /// The result byte, then the zone and channel now in use, 2 bytes each little-endian.
    /// </summary>
    public class ZoneAndChannelOperationReply
    {
        /// <summary>
        /// The implicit values Success = 0 and Failure = 1 are the result bytes; unlike the bool
        /// results in this file, the byte is kept as an enum.
        /// </summary>
        public enum Result : byte
        {
            Success,
            Failure
        }

        public Result ResultCode { get; private set; }
        public ushort Zone { get; private set; }
        public ushort Channel { get; private set; }

        public ZoneAndChannelOperationReply(Result resultCode, ushort zone, ushort channel)
        {
            ResultCode = resultCode;
            Zone = zone;
            Channel = channel;
        }

        public class Serializer : CalviriaPayloadSerializer<ZoneAndChannelOperationReply>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.ZoneAndChannelOperationReply) { }

            public override void Serialize(ZoneAndChannelOperationReply obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                // ResultCode's numeric value is written as it is, so a failure code other than 1
                // set on the object also reaches the wire unchanged.
                writer.Write((byte)obj.ResultCode);
                writer.Write(obj.Zone);
                writer.Write(obj.Channel);
            }

            public override ZoneAndChannelOperationReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                // A byte above 1 becomes an unnamed Result, so checking ResultCode == Failure does
                // not catch every non-success; checking != Success does.
                var result = (Result)reader.ReadByte();
                var zone = reader.ReadUInt16();
                return new ZoneAndChannelOperationReply(result, zone, reader.ReadUInt16());
            }
        }
    }

    /// <summary>
    /// Turns a function on or off: the target byte, then 0x01 on or 0x00 off. The reply is
    /// FunctionEnableDisableReply.
    /// </summary>
    public class FunctionEnableDisable
    {
        /// <summary>
        /// Scan = 0 and Emergency = 1. The status-check request and reply below reuse this enum, so
        /// their target bytes carry the same values.
        /// </summary>
        public enum FuncTarget : byte
        {
            Scan,
            Emergency
        }

        public FuncTarget Target { get; private set; }
        public bool Enable { get; private set; }

        public FunctionEnableDisable(FuncTarget target, bool enable)
        {
            Target = target;
            Enable = enable;
        }

        public class Serializer : CalviriaPayloadSerializer<FunctionEnableDisable>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.FunctionEnableDisableRequest) { }

            public override void Serialize(FunctionEnableDisable obj, Stream stream)
            {
                stream.WriteByte((byte)obj.Target);
                // The body is two bytes written straight to the stream: the target, then 0x01 for
                // on or 0x00 for off.
                stream.WriteByte((byte)(obj.Enable ? 0x01 : 0x00));
            }

            public override FunctionEnableDisable Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var target = (FuncTarget)reader.ReadByte();
                // Only 0x01 reads as enabled and any other byte as disabled, the opposite test to
                // the result bytes, where only 0x00 means success.
                return new FunctionEnableDisable(target, reader.ReadByte() == 0x01);
            }
        }
    }

    /// <summary>
    /// Asks whether a function is on: the target byte.
    /// </summary>
    public class FunctionStatusCheckRequest
    {
        /// <summary>
        /// Shares FunctionEnableDisable.FuncTarget, so a target byte means the same function in the
        /// set, check and reply messages.
        /// </summary>
        public FunctionEnableDisable.FuncTarget Target { get; private set; }

        public FunctionStatusCheckRequest(FunctionEnableDisable.FuncTarget target)
        {
            Target = target;
        }

        public class Serializer : CalviriaPayloadSerializer<FunctionStatusCheckRequest>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.FunctionStatusCheckRequest) { }

            public override void Serialize(FunctionStatusCheckRequest obj, Stream stream)
            {
                stream.WriteByte((byte)obj.Target);
            }

            public override FunctionStatusCheckRequest Unserialize(Stream stream)
            {
                return new FunctionStatusCheckRequest((FunctionEnableDisable.FuncTarget)new EndianBinaryReader(EndianBitConverter.Little, stream).ReadByte());
            }
        }
    }

    /// <summary>
    /// The result byte (0x00 success), the target byte, then 0x01 on or 0x00 off.
    /// </summary>
    public class FunctionStatusCheckReply
    {
        public bool Success { get; private set; }
        public FunctionEnableDisable.FuncTarget Target { get; private set; }
        public bool Enabled { get; private set; }

        public FunctionStatusCheckReply(bool success, FunctionEnableDisable.FuncTarget target, bool enabled)
        {
            Success = success;
            Target = target;
            Enabled = enabled;
        }

        public class Serializer : CalviriaPayloadSerializer<FunctionStatusCheckReply>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.FunctionStatusCheckReply) { }

            public override void Serialize(FunctionStatusCheckReply obj, Stream stream)
            {
                // Three single bytes in a fixed order: result (0x00 success, 0x01 failure),
                // target, then 0x01 on or 0x00 off.
                stream.WriteByte((byte)(obj.Success ? 0x00 : 0x01));
                stream.WriteByte((byte)obj.Target);
                stream.WriteByte((byte)(obj.Enabled ? 0x01 : 0x00));
            }

            public override FunctionStatusCheckReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var success = reader.ReadByte() == 0x00;
                var target = (FunctionEnableDisable.FuncTarget)reader.ReadByte();
                // The first byte is tested for 0x00 and the third for 0x01, matching the two
                // conventions used when writing.
                return new FunctionStatusCheckReply(success, target, reader.ReadByte() == 0x01);
            }
        }
    }
}
