using System;
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    /// <summary>
    /// Tx status of radio which is connected repeater
    /// </summary>
    public class RepeaterBroadcastTxStatus
    {
        /// <summary>
        /// Each code travels as a 16-bit little-endian value, so new codes must fit in a ushort.
        /// </summary>
        public enum ServiceTypeCode : ushort
        {
            None = 0x00,
            Voice = 0x01,
            TMP = 0x02,
            LP = 0x03,
            RRS = 0x04,
            TP = 0x05,
            SupplementaryService = 0x06,
        }

        public enum RepeaterStatus : ushort
        {
            RepeaterLocalRepeating = 0x00,
            RepeaterLocalCallHangTime = 0x01,
            RepeaterIPRepeating = 0x02,
            RepeaterIPCallHangTime = 0x03,
            RepeaterChannelHangTime = 0x04,
            RepeaterSleep = 0x05,
            /// <summary>
            /// Indicates remote PTT is carried over the network and the destination server is a conventional
            /// repeater (conventional repeater mode)
            /// </summary>
            RepeaterRemotePTTTTx = 0x06,
            /// <summary>
            /// Indicates the remote PTT call which carried over the network has been completed and the hangtime
            /// is started (convnetional repeater mode)
            /// </summary>
            RepeaterRemotePTTHangTime = 0x07,
            /// <summary>
            /// Indicates the latest Tx data is received after the MCU sends RPT_RPT_EXEC_MODE_SET_REQ (REMOTE_TX_END)
            /// to the destination server
            /// </summary>
            RepeaterRemotePTTTTxEnd = 0x08,
            /// <summary>
            /// Indicates the destination repeater is waiting processing the corresponding request and replies with
            /// related messages (conventional repeater mode)
            /// </summary>
            RepeaterRemotePTTWaitACK = 0x09,
            /// <summary>
            /// Indicates the remote PTT call with the network enters the TX timeout state (conventional repeater mode)
            /// </summary>
            RepeaterRemotePTTTOTx = 0x0A,
            /// <summary>
            /// Indicates local PTT is carried over the network (conventional repeater mode)
            /// </summary>
            RepeaterLocalPTTTx = 0x0B,
            /// <summary>
            /// Indicates the the local PTT call with the network has been completed and the hangtime is started
            /// (conventional repeater mode)
            /// </summary>
            RepeaterLocalPTTHangTime = 0x0C,
            /// <summary>
            /// Indicates the latest TX data is received after the MCU sends RPT_PTT_END_REQ to the server
            /// (conventional repeater mode)
            /// </summary>
            RepeaterLocalPTTTxEnd = 0x0D,
            /// <summary>
            /// Indicates the destination repeater is waiting processing the corresponding request and replies with
            /// related messages (conventional repeater mode)
            /// </summary>
            RepeaterLocalPTTWaitACK = 0x0E,
            /// <summary>
            /// Indicates the local PTT call with the network enters the TX timeout state (conventional repeater mode)
            /// </summary>
            RepeaterLocalPTTTOT = 0x0F,
        }

        public enum Mode : ushort
        {
            /// <summary>
            /// Only single repeater support to conection
            /// </summary>
            SingleConectionMoe = 0x00,
            /// <summary>
            /// Multiple repeaters support to connection
            /// </summary>
            MultiConnection = 0x01,
        }

        #region Accessors
        public RepeaterBroadcastTxStatus.Mode RepeaterMode { get; private set; }
        public RepeaterBroadcastTxStatus.RepeaterStatus Status { get; private set; }
        public RepeaterBroadcastTxStatus.ServiceTypeCode ServiceType { get; private set; }
        public CallType CallType { get; private set; }
        public uint TargetId { get; private set; }
        public uint SenderId { get; private set; }
        #endregion

        /// <summary>
        /// The wire order is fixed by Serialize: mode, status, service type, call type, target,
        /// sender. The constructor argument order does not matter.
        /// </summary>
        public RepeaterBroadcastTxStatus(RepeaterBroadcastTxStatus.Mode repeaterMode, RepeaterBroadcastTxStatus.RepeaterStatus status, RepeaterBroadcastTxStatus.ServiceTypeCode servicType,
            CallType calltype, uint targetId, uint senderId)
        {
            this.RepeaterMode = repeaterMode;
            this.Status = status;
            this.ServiceType = servicType;
            this.TargetId = targetId;
            this.SenderId = senderId;
            this.CallType = calltype;
        }

        #region Serialization

        public class Serializer : CalviriaPayloadSerializer<RepeaterBroadcastTxStatus>
        {
            public Serializer()
                : base(2, 0xB845)
            {

            }

            /// <summary>
            /// The payload is always 16 bytes: four 2-byte fields, then two 4-byte IDs, all
            /// little-endian. Unserialize must read them in the same order.
            /// </summary>
            public override void Serialize(RepeaterBroadcastTxStatus obj, Stream stream)
            {
                EndianBinaryWriter writer = new EndianBinaryWriter(new LittleEndianBitConverter(), stream);

                writer.Write((UInt16)(obj.RepeaterMode));
                writer.Write((UInt16)(obj.Status));
                writer.Write((UInt16)(obj.ServiceType));
                // Only the low 8 bits of CallType are sent, widened to 16 bits, so the high byte
                // is always zero. For example, a call type of 1 goes out as bytes 01 00.
                writer.Write((UInt16)((byte)obj.CallType));
                writer.Write(obj.TargetId);
                writer.Write(obj.SenderId);
            }

            public override RepeaterBroadcastTxStatus Unserialize(Stream stream)
            {
                EndianBinaryReader reader = new EndianBinaryReader(new LittleEndianBitConverter(), stream);

                // The enum casts are unchecked. A code outside the enum is kept as a raw number
                // and does not throw.
                RepeaterBroadcastTxStatus.Mode repeaterMode = (RepeaterBroadcastTxStatus.Mode)reader.ReadUInt16();
                RepeaterBroadcastTxStatus.RepeaterStatus status = (RepeaterBroadcastTxStatus.RepeaterStatus)reader.ReadUInt16();
                RepeaterBroadcastTxStatus.ServiceTypeCode serviceType = (RepeaterBroadcastTxStatus.ServiceTypeCode)reader.ReadUInt16();
                // The high byte of this field is dropped, matching Serialize, which always writes
                // it as zero.
                CallType calltype = (CallType)((byte)reader.ReadUInt16());
                UInt32 targetId = reader.ReadUInt32();
                UInt32 senderId = reader.ReadUInt32();

                return new RepeaterBroadcastTxStatus(repeaterMode, status, serviceType, calltype, targetId, senderId);
            }
        }
        #endregion
    }

    /// <summary>
    /// Remove radio function result
    /// </summary>
    public class RemoveRadioReply
    {
        public bool Success { get; private set; }

        public RemoveRadioReply(bool success)
        {
            this.Success = success;
        }

        #region Serialization

        public class Serializer : CalviriaPayloadSerializer<RemoveRadioReply>
        {
            public Serializer()
                : base(2, 0x8842)
            {
            }

            public override void Serialize(RemoveRadioReply obj, Stream stream)
            {
                // The wire value is inverted from a usual boolean: 0x00 means success and 0x01
                // means failure.
                byte b = (byte)(obj.Success ? 0x00 : 0x01);
                stream.WriteByte(b);
            }

            public override RemoveRadioReply Unserialize(Stream stream)
            {
                int readByte = stream.ReadByte();

                // ReadByte returns -1 at end of stream. Without this check, an empty payload would
                // decode as a failure instead of an error.
                if (readByte == -1)
                    throw new IOException("stream empty");

                // Any byte other than 0x00 reads as failure, not just 0x01.
                bool success = readByte == 0x00;

                return new RemoveRadioReply(success);
            }
        }

        #endregion
    }

    /// <summary>
    /// Result of function(enable, disable)
    /// </summary>
    public class FunctionEnableDisableReply
    {
        public bool Success { get; private set; }
        public FunctionEnableDisable.FuncTarget Target { get; private set; }

        public FunctionEnableDisableReply(bool success, FunctionEnableDisable.FuncTarget target)
        {
            this.Success = success;
            this.Target = target;
        }

        #region Serialization

        /// <summary>
        /// The payload is 2 bytes: a result byte (0x00 is success), then the target as one byte.
        /// </summary>
        public class Serializer : CalviriaPayloadSerializer<FunctionEnableDisableReply>
        {
            private const byte Failure = 0x01;
            private const byte Success = 0x00;

            public Serializer() : base(2, 0x80EE)
            { }

            public override void Serialize(FunctionEnableDisableReply obj, Stream stream)
            {
                if (obj.Success)
                    stream.WriteByte(Success);
                else
                    stream.WriteByte(Failure);

                stream.WriteByte((byte)obj.Target);
            }

            /// <summary>
            /// This turns end of stream into an IOException. Otherwise ReadByte's -1 would cast to
            /// 0xFF and decode as a real value.
            /// </summary>
            private byte readByte(Stream stream)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new IOException("Stream end");
                return (byte)b;
            }

            public override FunctionEnableDisableReply Unserialize(Stream stream)
            {
                // The result byte must come before the target byte. Any nonzero result counts as
                // failure.
                bool success = readByte(stream) == Success;

                // The cast is unchecked, so an unknown target byte is kept as its raw value.
                FunctionEnableDisable.FuncTarget target = (FunctionEnableDisable.FuncTarget)readByte(stream);

                return new FunctionEnableDisableReply(success, target);
            }
        }

        #endregion
    }

    /// <summary>
    /// Status of call received
    /// </summary>
    public class BroadcastRxStatus
    {
        public enum Process : ushort
        {
            Unavailable = 0x00,
            VoiceRx = 0x01,
            HangTime = 0x02,
            CallEnd = 0x03,
        }

        #region Accessors
        public Process Status { get; private set; }
        public CallType CallType { get; private set; }
        public uint RadioTargetID { get; private set; }
        public uint RadioSenderID { get; private set; }
        #endregion

        public BroadcastRxStatus(Process status, CallType callType, uint targetID, uint srcID)
        {
            this.Status = status;
            this.CallType = callType;
            this.RadioTargetID = targetID;
            this.RadioSenderID = srcID;
        }

        #region Serialization

        public class Serializer : CalviriaPayloadSerializer<BroadcastRxStatus>
        {
            public Serializer()
                : base(2, 0xB844)
            {
            }

            /// <summary>
            /// The payload is 12 bytes: status (2), call type (2), target ID (4), sender ID (4),
            /// all little-endian.
            /// </summary>
            public override void Serialize(BroadcastRxStatus obj, Stream stream)
            {
                EndianBinaryWriter writer = new EndianBinaryWriter(new LittleEndianBitConverter(), stream);

                writer.Write((UInt16)(obj.Status));
                writer.Write((UInt16)((byte)obj.CallType));
                writer.Write(obj.RadioTargetID);
                writer.Write(obj.RadioSenderID);
            }

            public override BroadcastRxStatus Unserialize(Stream stream)
            {
                EndianBinaryReader reader = new EndianBinaryReader(new LittleEndianBitConverter(), stream);

                UInt16 status = reader.ReadUInt16();
                UInt16 callType = reader.ReadUInt16();
                UInt32 targetID = reader.ReadUInt32();
                UInt32 srcID = reader.ReadUInt32();

                return new BroadcastRxStatus((Process)status, (CallType)((byte)callType), targetID, srcID);
            }
        }

        #endregion
    }    

    /// <summary>
    /// Configure analog broadcast result
    /// </summary>
    public class AnalogBroadcastStatusConfigReply
    {
        #region Accessors
        public bool Success { get; private set; }
        #endregion

        public AnalogBroadcastStatusConfigReply(bool success)
        {
            this.Success = success;
        }

        #region Serialization

        public class Serializer : CalviriaPayloadSerializer<AnalogBroadcastStatusConfigReply>
        {
            /// <summary>
            /// These names describe the meaning, not the bit value: success is written as 0x00 and
            /// failure as 0x01.
            /// </summary>
            const byte TRUE = 0x00;
            const byte FALSE = 0x01;

            public Serializer()
                : base(2, 0x8A00)
            {
            }

            public override void Serialize(AnalogBroadcastStatusConfigReply obj, Stream stream)
            {
                if (obj.Success)
                    stream.WriteByte(TRUE);
                else
                    stream.WriteByte(FALSE);
            }

            public override AnalogBroadcastStatusConfigReply Unserialize(Stream stream)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new IOException("failed to read from stream");

                // Any nonzero byte decodes as failure.
                bool success = b == TRUE;

                return new AnalogBroadcastStatusConfigReply(success); ;
            }
        }

        #endregion
    }

    /// <summary>
    /// The payload is a single 4-byte little-endian radio ID. For example, radio 1 is sent as 01 00
    /// 00 00.
    /// </summary>
    public class AlertCall
    {
        public uint RadioId { get; private set; }

        public AlertCall(uint radioid)
        {
            this.RadioId = radioid;
        }

        #region Serialization

        public class Serializer : CalviriaPayloadSerializer<AlertCall>
        {
            public Serializer()
                : base(2, 0x835)
            {
            }

            public override void Serialize(AlertCall obj, Stream stream)
            {
                EndianBinaryWriter writer = new EndianBinaryWriter(new LittleEndianBitConverter(), stream);

                writer.Write(obj.RadioId);
            }

            public override AlertCall Unserialize(Stream stream)
            {
                EndianBinaryReader reader = new EndianBinaryReader(new LittleEndianBitConverter(), stream);

                uint radioid = reader.ReadUInt32();

                return new AlertCall(radioid);
            }
        }

        #endregion
    }
}
