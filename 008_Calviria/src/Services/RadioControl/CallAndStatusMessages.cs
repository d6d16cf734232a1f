/*
 * Radio control request and status messages whose nested Serializers write little-endian bodies,
 * unlike the big-endian location protocol, after the framing handled by CalviriaPayloadSerializer.
 * Each Unserialize reads fields in exactly the order Serialize writes them and builds a new
 * message that callers cannot change. Several byte-based enums are stored on the wire wider than a
 * byte. Unserialize narrows the value it reads back to a byte before casting, dropping the upper
 * bytes.
 */
using System;
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    /// <summary>
    /// Starts a call: the call type as one byte, then the target id, 4 bytes little-endian.
    /// </summary>
    public class CallRequest
    {
        public CallType CallType { get; private set; }
        public uint TargetId { get; private set; }

        public CallRequest(CallType callType, uint targetId)
        {
            CallType = callType;
            TargetId = targetId;
        }

        public class Serializer : CalviriaPayloadSerializer<CallRequest>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.CallRequest) { }

            public override void Serialize(CallRequest obj, Stream stream)
            {
                // The body is five bytes: the type byte, then target id 1 goes out as 01 00 00 00.
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                writer.Write((byte)obj.CallType);
                writer.Write(obj.TargetId);
            }

            public override CallRequest Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var callType = (CallType)reader.ReadByte();
                return new CallRequest(callType, reader.ReadUInt32());
            }
        }
    }

    /// <summary>
    /// Presses or releases a radio button: the button and the operation, each 4 bytes
    /// little-endian like the fields of ButtonAndKeyboardOperationReply.
    /// </summary>
    public class ButtonAndKeyboardOperationRequest
    {
        /// <summary>
        /// Members take implicit values by position, PTT = 0 through ZoneDown = 5, so reordering or
        /// inserting members changes the numbers sent.
        /// </summary>
        public enum Button : byte
        {
            PTT,
            PowerLevelUp,
            ChannelUp,
            ChannelDown,
            ZoneUp,
            ZoneDown
        }

        /// <summary>
        /// Press is 0 and Release is 1, by position.
        /// </summary>
        public enum ButtonOperation : byte
        {
            Press,
            Release
        }

        public Button TargetButton { get; private set; }
        public ButtonOperation Operation { get; private set; }

        public ButtonAndKeyboardOperationRequest(Button button, ButtonOperation operation)
        {
            TargetButton = button;
            Operation = operation;
        }

        public class Serializer : CalviriaPayloadSerializer<ButtonAndKeyboardOperationRequest>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.ButtonAndKeyboardOperationRequest) { }

            public override void Serialize(ButtonAndKeyboardOperationRequest obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                // The byte enum is widened to four bytes, so ChannelUp (2) goes out as 02 00 00
                // 00.
                writer.Write((uint)obj.TargetButton);
                writer.Write((uint)obj.Operation);
            }

            public override ButtonAndKeyboardOperationRequest Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                // Narrowing to byte keeps only the lowest byte, so a received 0x00000102 becomes
                // ChannelUp. Values beyond the enum pass through unchecked, so a low byte of 7
                // gives Button 7.
                var button = (Button)(byte)reader.ReadUInt32();
                return new ButtonAndKeyboardOperationRequest(button, (ButtonOperation)(byte)reader.ReadUInt32());
            }
        }
    }

    /// <summary>
    /// Status of a call the radio transmits; the same 12-byte body as BroadcastRxStatus.
    /// </summary>
    public class BroadcastTxStatus
    {
        /// <summary>
        /// Explicit values fix the wire numbers, so these members can be reordered without changing
        /// what is sent.
        /// </summary>
        public enum Process : ushort
        {
            Unavailable = 0x00,
            VoiceTx = 0x01,
            HangTime = 0x02,
            CallEnd = 0x03,
        }

        public Process Status { get; private set; }
        public CallType CallType { get; private set; }
        public uint RadioTargetID { get; private set; }
        public uint RadioSenderID { get; private set; }

        public BroadcastTxStatus(Process status, CallType callType, uint targetID, uint srcID)
        {
            Status = status;
            CallType = callType;
            RadioTargetID = targetID;
            RadioSenderID = srcID;
        }

        public class Serializer : CalviriaPayloadSerializer<BroadcastTxStatus>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.BroadcastTxStatus) { }

            public override void Serialize(BroadcastTxStatus obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                writer.Write((ushort)obj.Status);
                // CallType takes two bytes here; its byte value is zero-extended, so a call type
                // of 1 goes out as 01 00.
                writer.Write((ushort)(byte)obj.CallType);
                writer.Write(obj.RadioTargetID);
                // Target comes before sender on the wire, as in the constructor's parameters.
                // Unserialize relies on this when it passes the last value it reads as the sender.
                writer.Write(obj.RadioSenderID);
            }

            public override BroadcastTxStatus Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var status = (Process)reader.ReadUInt16();
                // Narrowing back to CallType discards the higher of the two bytes.
                var callType = (CallType)(byte)reader.ReadUInt16();
                var targetId = reader.ReadUInt32();
                // Reads 12 bytes in all: 2 for status, 2 for call type, 4 for target and 4 for
                // sender.
                return new BroadcastTxStatus(status, callType, targetId, reader.ReadUInt32());
            }
        }
    }

    /// <summary>
    /// Asks an analog repeater for its transmit and receive reports.
    /// </summary>
    public class AnalogBroadcastStatusConfigRequest : ConfigTargetsPayload<AnalogBroadcastStatusConfigRequest.ConfigTarget>
    {
        /// <summary>
        /// Current is the only member, with value 0.
        /// </summary>
        public enum ConfigTarget : byte
        {
            Current
        }

        public class Serializer : ConfigTargetsSerializer<AnalogBroadcastStatusConfigRequest, ConfigTarget>
        {
            public Serializer() : base(ServiceOpCode.AnalogBroadcastStatusConfigRequest) { }
        }
    }

    /// <summary>
    /// An analog call's state: the process and the reason a call failed, each 2 bytes
    /// little-endian.
    /// </summary>
    public class AnalogBroadcastTxRxStatus
    {
        /// <summary>
        /// Values run by position, VoiceRx = 0 through TOT = 4, so the order here sets the numbers
        /// on the wire.
        /// </summary>
        public enum Process : ushort
        {
            VoiceRx,
            VoiceTx,
            CallFail,
            CallEnd,
            TOT
        }

        public Process Status { get; private set; }
        public RCPResultCode ReasonForCallFail { get; private set; }

        public AnalogBroadcastTxRxStatus(Process status, RCPResultCode reasonForCallFail)
        {
            Status = status;
            ReasonForCallFail = reasonForCallFail;
        }

        public class Serializer : CalviriaPayloadSerializer<AnalogBroadcastTxRxStatus>
        {
            public Serializer() : base(CalviriaModule.RadioControl, (ushort)ServiceOpCode.AnalogBroadcastTransmitReceiveStatus) { }

            public override void Serialize(AnalogBroadcastTxRxStatus obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                // Status goes out as its 16-bit value, so VoiceTx is sent as 01 00.
                writer.Write((ushort)obj.Status);
                writer.Write((ushort)obj.ReasonForCallFail);
            }

            public override AnalogBroadcastTxRxStatus Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Little, stream);
                var status = (Process)reader.ReadUInt16();
                // The reason is read even when Status is not CallFail, so the body is always 4
                // bytes.
                return new AnalogBroadcastTxRxStatus(status, (RCPResultCode)reader.ReadUInt16());
            }
        }
    }

    /// <summary>
    /// Chooses which status changes the radio reports (RadioStatusReport).
    /// </summary>
    public class RadioStatusConfigRequest : ConfigTargetsPayload<RadioStatusConfigRequest.Status>
    {
        /// <summary>
        /// Values follow declaration order, BatterySaveStatusChange = 0 through SPKOnOffChange = 9,
        /// so reordering members renumbers them.
        /// </summary>
        public enum Status : byte
        {
            BatterySaveStatusChange,
            RSSIChange,
            H_LPowerLevelChange,
            ZoneChange,
            ChannelChange,
            EmergencyOnOffForChannel,
            ScanOnOffForChannel,
            TalkAroundOnOff,
            VolumeChange,
            SPKOnOffChange
        }

        public class Serializer : ConfigTargetsSerializer<RadioStatusConfigRequest, Status>
        {
            public Serializer() : base(ServiceOpCode.RadioStatusConfigRequest) { }
        }
    }
}
