/*
 * Holds the radio's reply to a button or keyboard operation and converts it to and from a
 * little-endian payload through the nested serializer. The payload is three 32-bit fields in a
 * fixed order: result, button and operation. A result of 0 means success.
 */
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    public class ButtonAndKeyboardOperationReply
    {
        public bool Result { get; private set; }

        public ButtonAndKeyboardOperationRequest.Button Button { get; private set; }

        public ButtonAndKeyboardOperationRequest.ButtonOperation ButtonOp { get; private set; }

        public ButtonAndKeyboardOperationReply(bool result, ButtonAndKeyboardOperationRequest.Button button, ButtonAndKeyboardOperationRequest.ButtonOperation buttonOp)
        {
            Result = result;
            Button = button;
            ButtonOp = buttonOp;
        }

        public override string ToString()
        {
            return "ButtonAndKeyboardOperationReply[result=" + Result + ", button=" + Button + ", op=" + ButtonOp + "]";
        }

        public class Serializer : CalviriaPayloadSerializer<ButtonAndKeyboardOperationReply>
        {

            public Serializer() : base(0x2, 0x8041) { }

            public override void Serialize(ButtonAndKeyboardOperationReply obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(new LittleEndianBitConverter(), stream);
                // Success is written as 0 and failure as 1. Unserialize reverses this, so any
                // nonzero value reads back as failure.
                uint resultInt = (uint)(obj.Result ? 0 : 1);
                // The button and operation enums are first narrowed to a byte and then widened to
                // uint, so each takes four bytes but only its low byte carries the value.
                uint bInt = (byte)obj.Button;
                uint bOpInt = (byte)obj.ButtonOp;
                writer.Write(resultInt);
                writer.Write(bInt);
                writer.Write(bOpInt);
            }

            public override ButtonAndKeyboardOperationReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(new LittleEndianBitConverter(), stream);
                var resultByte = reader.ReadUInt32();
                var b = reader.ReadUInt32();
                var bOp = reader.ReadUInt32();

                var result = resultByte == 0;
                // The cast through byte keeps only the low byte. For example, 0x00000105 becomes
                // 0x05 before it is turned into the enum.
                ButtonAndKeyboardOperationRequest.Button button = (ButtonAndKeyboardOperationRequest.Button)(byte)b;
                ButtonAndKeyboardOperationRequest.ButtonOperation buttonOp = (ButtonAndKeyboardOperationRequest.ButtonOperation)(byte)bOp;

                return new ButtonAndKeyboardOperationReply(result, button, buttonOp);
            }
        }
    }
}
