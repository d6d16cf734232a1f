/*
 * Generic serializers for body layouts that many radio-control messages share, plus the concrete
 * messages built on them. Each concrete message derives from one abstract payload base and nests a
 * Serializer that gives the generic one its opcode and, where the body holds values, a factory
 * that builds the concrete type from the decoded fields. The generic serializers touch only the
 * base-class properties, so one copy of each layout's code serves every message of that shape. The
 * login and logout requests carry no body, so their serializers write and read nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    /// <summary>
    /// Body shapes that several radio-control messages share, each with its serializer. Every
    /// message class still has its own type and opcode; the mapper tells them apart by those.
    /// </summary>
    public abstract class RadioIdPayload
    {
        protected RadioIdPayload(uint radioId)
        {
            RadioId = radioId;
        }

        public uint RadioId { get; private set; }
    }

    /// <summary>
    /// The body is the radio id alone, 4 bytes little-endian, as in RadioCheck.
    /// </summary>
    public class RadioIdSerializer<T> : CalviriaPayloadSerializer<T> where T : RadioIdPayload
    {
        /// <summary>
        /// A generic T cannot be built with arguments through a constraint (new() allows only a
        /// parameterless constructor), so each concrete serializer passes this factory for turning
        /// the decoded id into its own type.
        /// </summary>
        private readonly Func<uint, T> create;

        public RadioIdSerializer(ServiceOpCode opCode, Func<uint, T> create)
            : base(CalviriaModule.RadioControl, (ushort)opCode)
        {
            this.create = create;
        }

        public override void Serialize(T obj, Stream stream)
        {
            // The body is exactly 4 bytes, low byte first; for example radio id 70000 (0x00011170)
            // is written as 70 11 01 00.
            new EndianBinaryWriter(EndianBitConverter.Little, stream).Write(obj.RadioId);
        }

        public override T Unserialize(Stream stream)
        {
            // Reads exactly the 4 id bytes and passes the value to the factory, which decides the
            // concrete type returned.
            return create(new EndianBinaryReader(EndianBitConverter.Little, stream).ReadUInt32());
        }
    }

    public abstract class RadioAckPayload
    {
        protected RadioAckPayload(RCPResultCode result, uint radioId)
        {
            Result = result;
            RadioId = radioId;
        }

        public RCPResultCode Result { get; private set; }
        public uint RadioId { get; private set; }
    }

    /// <summary>
    /// The body is the result code as one byte, then the radio id, 4 bytes little-endian, as in
    /// RadioEnableAck.
    /// </summary>
    public class RadioAckSerializer<T> : CalviriaPayloadSerializer<T> where T : RadioAckPayload
    {
        /// <summary>
        /// Same factory pattern as RadioIdSerializer, taking the decoded result code and radio id
        /// in wire order.
        /// </summary>
        private readonly Func<RCPResultCode, uint, T> create;

        public RadioAckSerializer(ServiceOpCode opCode, Func<RCPResultCode, uint, T> create)
            : base(CalviriaModule.RadioControl, (ushort)opCode)
        {
            this.create = create;
        }

        public override void Serialize(T obj, Stream stream)
        {
            var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
            // RCPResultCode's numeric value is cast to a single byte, so the body is always 5
            // bytes: the result, then the 4-byte id.
            writer.Write((byte)obj.Result);
            writer.Write(obj.RadioId);
        }

        public override T Unserialize(Stream stream)
        {
            var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
            var result = (RCPResultCode)reader.ReadByte();
            // The result byte has to be read before the id to match the write order; its value is
            // cast with no range check.
            return create(result, reader.ReadUInt32());
        }
    }

    public abstract class SuccessReplyPayload
    {
        protected SuccessReplyPayload(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
    }

    /// <summary>
    /// The body is one result byte: 0x00 is success, anything else failure, as in CallReply.
    /// </summary>
    public class SuccessReplySerializer<T> : CalviriaPayloadSerializer<T> where T : SuccessReplyPayload
    {
        private readonly Func<bool, T> create;

        public SuccessReplySerializer(ServiceOpCode opCode, Func<bool, T> create)
            : base(CalviriaModule.RadioControl, (ushort)opCode)
        {
            this.create = create;
        }

        public override void Serialize(T obj, Stream stream)
        {
            // Any failure is written as 0x01, so the body carries only success or failure, never a
            // detailed code.
            stream.WriteByte((byte)(obj.Success ? 0x00 : 0x01));
        }

        public override T Unserialize(Stream stream)
        {
            // Only 0x00 gives success; any other byte gives failure.
            return create(new EndianBinaryReader(EndianBitConverter.Little, stream).ReadByte() == 0x00);
        }
    }

    /// <summary>
    /// A request that says which reports the radio should send: a count byte, then a target byte
    /// and a notify byte (0x01 on, 0x00 off) for each, as in BroadcastStatusConfigRequest.
    /// </summary>
    public abstract class ConfigTargetsPayload<TTarget> where TTarget : struct, Enum
    {
        /// <summary>
        /// Dictionary keys are unique, so a target can appear at most once in a written body.
        /// </summary>
        public Dictionary<TTarget, bool> ConfigurationTargets { get; } = new Dictionary<TTarget, bool>();
    }

    /// <summary>
    /// T must have a parameterless constructor because Unserialize builds an empty payload first
    /// and fills its dictionary afterwards.
    /// </summary>
    public class ConfigTargetsSerializer<T, TTarget> : CalviriaPayloadSerializer<T>
        where T : ConfigTargetsPayload<TTarget>, new()
        where TTarget : struct, Enum
    {
        public ConfigTargetsSerializer(ServiceOpCode opCode)
            : base(CalviriaModule.RadioControl, (ushort)opCode)
        {
        }

        public override void Serialize(T obj, Stream stream)
        {
            // The pair count goes first so the reader knows how many pairs follow. For example,
            // two targets with values 0 on and 3 off give 02 00 01 03 00, with pairs in the
            // dictionary's enumeration order.
            stream.WriteByte((byte)obj.ConfigurationTargets.Count);
            foreach (var target in obj.ConfigurationTargets)
            {
                // Convert.ToByte reads the enum's numeric value through IConvertible and throws
                // OverflowException for a value outside 0 to 255.
                stream.WriteByte(Convert.ToByte(target.Key));
                stream.WriteByte((byte)(target.Value ? 0x01 : 0x00));
            }
        }

        public override T Unserialize(Stream stream)
        {
            var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
            var obj = new T();
            // Each pass reads one target byte and one notify byte; a count of 0 reads nothing more
            // and returns an empty dictionary.
            for (int count = reader.ReadByte(); count > 0; count--)
            {
                // Enum.ToObject accepts any byte, including values with no named member in
                // TTarget.
                var target = (TTarget)Enum.ToObject(typeof(TTarget), reader.ReadByte());
                // The indexer overwrites, so when a target appears twice in a body the later pair
                // wins instead of raising an exception the way Add would. Only 0x01 counts as on.
                obj.ConfigurationTargets[target] = reader.ReadByte() == 0x01;
            }
            return obj;
        }
    }

    public class RadioEnable : RadioIdPayload
    {
        public RadioEnable(uint radioId) : base(radioId) { }

        public class Serializer : RadioIdSerializer<RadioEnable>
        {
            /// <summary>
            /// Each concrete serializer only binds an opcode and a factory. The messages in this
            /// group share an identical body, so the opcode is all that tells them apart on the
            /// wire.
            /// </summary>
            public Serializer() : base(ServiceOpCode.RadioEnable, id => new RadioEnable(id)) { }
        }
    }

    public class RadioDisable : RadioIdPayload
    {
        public RadioDisable(uint radioId) : base(radioId) { }

        public class Serializer : RadioIdSerializer<RadioDisable>
        {
            public Serializer() : base(ServiceOpCode.RadioDisable, id => new RadioDisable(id)) { }
        }
    }

    public class RemoteMonitor : RadioIdPayload
    {
        public RemoteMonitor(uint radioId) : base(radioId) { }

        public class Serializer : RadioIdSerializer<RemoteMonitor>
        {
            public Serializer() : base(ServiceOpCode.RemoteMonitor, id => new RemoteMonitor(id)) { }
        }
    }

    public class RadioDisableAck : RadioAckPayload
    {
        public RadioDisableAck(RCPResultCode result, uint radioId) : base(result, radioId) { }

        public class Serializer : RadioAckSerializer<RadioDisableAck>
        {
            /// <summary>
            /// The ack messages share the 5-byte result-and-id layout and differ only by opcode and
            /// the type the factory builds.
            /// </summary>
            public Serializer() : base(ServiceOpCode.RadioDisableAck, (r, id) => new RadioDisableAck(r, id)) { }
        }
    }

    public class RadioCheckAck : RadioAckPayload
    {
        public RadioCheckAck(RCPResultCode result, uint radioId) : base(result, radioId) { }

        public class Serializer : RadioAckSerializer<RadioCheckAck>
        {
            public Serializer() : base(ServiceOpCode.RadioCheckAck, (r, id) => new RadioCheckAck(r, id)) { }
        }
    }

    public class RemoteMonitorAck : RadioAckPayload
    {
        public RemoteMonitorAck(RCPResultCode result, uint radioId) : base(result, radioId) { }

        public class Serializer : RadioAckSerializer<RemoteMonitorAck>
        {
            public Serializer() : base(ServiceOpCode.RemoteMonitorAck, (r, id) => new RemoteMonitorAck(r, id)) { }
        }
    }

    public class AlertCallAck : RadioAckPayload
    {
        public AlertCallAck(RCPResultCode result, uint radioId) : base(result, radioId) { }

        public class Serializer : RadioAckSerializer<AlertCallAck>
        {
            public Serializer() : base(ServiceOpCode.AlertCallAck, (r, id) => new AlertCallAck(r, id)) { }
        }
    }

    public class BroadcastStatusConfigReply : SuccessReplyPayload
    {
        public BroadcastStatusConfigReply(bool success) : base(success) { }

        public class Serializer : SuccessReplySerializer<BroadcastStatusConfigReply>
        {
            /// <summary>
            /// The single-byte success replies differ only by opcode and the type the factory
            /// builds.
            /// </summary>
            public Serializer() : base(ServiceOpCode.BroadcastStatusConfigReply, s => new BroadcastStatusConfigReply(s)) { }
        }
    }

    public class RadioStatusConfigReply : SuccessReplyPayload
    {
        public RadioStatusConfigReply(bool success) : base(success) { }

        public class Serializer : SuccessReplySerializer<RadioStatusConfigReply>
        {
            public Serializer() : base(ServiceOpCode.RadioStatusConfigReply, s => new RadioStatusConfigReply(s)) { }
        }
    }

    public class RadioConnectLoginReply : SuccessReplyPayload
    {
        public RadioConnectLoginReply(bool success) : base(success) { }

        public class Serializer : SuccessReplySerializer<RadioConnectLoginReply>
        {
            public Serializer() : base(ServiceOpCode.RadioConnectLoginReply, s => new RadioConnectLoginReply(s)) { }
        }
    }

    public class RadioConnectLogoutReply : SuccessReplyPayload
    {
        public RadioConnectLogoutReply(bool success) : base(success) { }

        public class Serializer : SuccessReplySerializer<RadioConnectLogoutReply>
        {
            public Serializer() : base(ServiceOpCode.RadioConnectLogoutReply, s => new RadioConnectLogoutReply(s)) { }
        }
    }

    /// <summary>
    /// Login and logout requests carry no body.
    /// </summary>
    public class RadioConnectLoginRequest
    {
        /// <summary>
        /// The body is empty: Serialize writes nothing, and Unserialize reads nothing and returns a
        /// new instance.
        /// </summary>
        public class Serializer : CalviriaPayloadSerializer<RadioConnectLoginRequest>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.RadioConnectLoginRequest) { }
            public override void Serialize(RadioConnectLoginRequest obj, Stream stream) { }
            public override RadioConnectLoginRequest Unserialize(Stream stream) { return new RadioConnectLoginRequest(); }
        }
    }

    public class RadioConnectLogoutRequest
    {
        public class Serializer : CalviriaPayloadSerializer<RadioConnectLogoutRequest>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.RadioConnectLogoutRequest) { }
            /// <summary>
            /// Same empty body as the login request; only the opcode differs.
            /// </summary>
            public override void Serialize(RadioConnectLogoutRequest obj, Stream stream) { }
            public override RadioConnectLogoutRequest Unserialize(Stream stream) { return new RadioConnectLogoutRequest(); }
        }
    }
}
