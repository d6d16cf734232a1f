/*
 * Encodes field values into command bytes and declares, for one encoder and three decoders, which
 * packet type goes with which command characters. Each registration names a root command character
 * and then a sub-character or sub-command per packet type. The decoders read fixed-width fields at
 * fixed byte offsets and build the packet from them. The volume request and the volume decoder
 * share the character 'K', and the channel-number request and decoder share 'C'.
 */
using System;
using System.Text;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    /// <summary>
    /// Field values as the radio reads them: bool '1'/'0', a char or an enum as one byte (its
    /// value), a number in decimal digits (zero-padded to a length when given), text as bytes.
    /// </summary>
    public static class KenwoodObjectEncoder
    {
        /// <summary>
        /// The type checks run in order, and the first match decides the bytes.
        /// </summary>
        public static byte[] EncodeObject(object obj)
        {
            if (obj is bool)
                return new[] { (byte)((bool)obj ? '1' : '0') };
            if (obj is char)
                return new[] { (byte)(char)obj };
            // Convert.ToByte takes the enum's numeric value, so DigitalIdType.Unit, defined as
            // 'U', becomes the byte of 'U'. A value above 255 makes Convert.ToByte throw
            // OverflowException.
            if (obj is Enum)
                return new[] { Convert.ToByte(obj) };
            // No padding is applied here: 7 becomes the single byte "7". Fixed-width fields need
            // the overload that takes a length.
            if (obj is int)
                return Encoding.ASCII.GetBytes(((int)obj).ToString());
            // Uses Encoding.Default, so the bytes produced for non-ASCII text depend on the
            // platform's default encoding.
            if (obj is string)
                return Encoding.Default.GetBytes((string)obj);
            // Every other type, and null, ends here, because null fails each of the is tests
            // above.
            throw new KenwoodEncodeErrorException("There was a problem encoding the data. The given type is not supported.");
        }

        /// <summary>
        /// Only ints are padded. For example, 7 with length 3 gives "007", while 1234 with length 3
        /// stays four digits. Every other type ignores length.
        /// </summary>
        public static byte[] EncodeObject(object obj, int length)
        {
            if (obj is int)
                return Encoding.ASCII.GetBytes(((int)obj).ToString().PadLeft(length, '0'));
            return EncodeObject(obj);
        }
    }

    /// <summary>
    /// Requests for the radio's own status (transceiver status update commands).
    /// </summary>
    public class TransceiverStatusRequestEncoder : KenwoodPacketEncoder
    {
        /// <summary>
        /// Every packet type here is registered under the TranceiverStatusUpdate root, each with
        /// its own sub-character. For example, Status_GetVolumeDataPacket uses 'K'.
        /// </summary>
        protected override KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands()
        {
            var commands = new KenwoodPacketEncoder_PacketToCommandList();
            commands.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            commands.Add(typeof(Status_GetIconDataPacket), 'I');
            commands.Add(typeof(Status_GetDisplayDataPacket), 'E');
            commands.Add(typeof(Status_GetRSSIDataPacket), 'R');
            commands.Add(typeof(Status_GetVolumeDataPacket), 'K');
            commands.Add(typeof(Channel_GetNamePacket), 'D');
            commands.Add(typeof(Channel_GetNumberPacket), 'C');
            commands.Add(typeof(Status_GetEsnDataPacket), 'F');
            return commands;
        }
    }
}

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    /// <summary>
    /// The current zone and channel: three digits each.
    /// </summary>
    public class TransceiverStatus_ChannelNumberDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var commands = new KenwoodPacketDecoder_CommandToPacketList();
            commands.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            commands.Add('C', typeof(Channel_NumberPacket));
            return commands;
        }

        /// <summary>
        /// Two three-byte fields are read in order. For example, data "012045" splits into "012"
        /// and "045", which are passed to the packet as its first and second argument.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            return new Channel_NumberPacket((int)DecodeObject(data.Crop(0, 3), typeof(int)), (int)DecodeObject(data.Crop(3, 3), typeof(int)));
        }
    }

    /// <summary>
    /// The volume: two digits.
    /// </summary>
    public class TransceiverStatus_VolumeInfoDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var commands = new KenwoodPacketDecoder_CommandToPacketList();
            commands.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            commands.Add('K', typeof(Status_VolumeInfoPacket));
            return commands;
        }

        /// <summary>
        /// Only the first two bytes are read. Any further bytes in data are not used.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            return new Status_VolumeInfoPacket((int)DecodeObject(data.Crop(0, 2), typeof(int)));
        }
    }

    /// <summary>
    /// A digital unit's answer to an ESN request: its id type and id, the ESN type, then (Kenwood)
    /// model 12, market code 4 and serial 12 characters.
    /// </summary>
    public class Data_DigitalEsnResponseDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var commands = new KenwoodPacketDecoder_CommandToPacketList();
            commands.AddRootCommand(CommandCode.DigitalCommand);
            commands.Add(CommandCode.EsnDataRequest, typeof(Data_DigitalEsnResponse_KenwoodDataPacket));
            return commands;
        }

        /// <summary>
        /// The layout is: byte 0 the id type, bytes 1–5 the id, byte 6 the ESN type, then 12 bytes
        /// of model, 4 of market code and 12 of serial number, 35 bytes in all. Any ESN type other
        /// than Kenwood returns null, and no packet is built. Trailing spaces are trimmed from the
        /// three text fields.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            if ((EsnTypeCode)DecodeObject(data.Crop(6, 1), typeof(EsnTypeCode)) != EsnTypeCode.Kenwood)
                return null;
            var esn = new ESNData_Kenwood(((string)DecodeObject(data.Crop(7, 12), typeof(string))).TrimEnd(' '),
                ((string)DecodeObject(data.Crop(19, 4), typeof(string))).TrimEnd(' '),
                ((string)DecodeObject(data.Crop(23, 12), typeof(string))).TrimEnd(' '));
            return new Data_DigitalEsnResponse_KenwoodDataPacket((DigitalIdType)DecodeObject(data.Crop(0, 1), typeof(DigitalIdType)),
                (int)DecodeObject(data.Crop(1, 5), typeof(int)), esn);
        }
    }
}
