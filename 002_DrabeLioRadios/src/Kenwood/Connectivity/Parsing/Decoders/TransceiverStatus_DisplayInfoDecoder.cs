/*
 * Decodes transceiver status display frames into LED, function-flag and icon data.
 * GetRegisteredCommands maps the characters 'A' and 'I' under the status-update root command to
 * two packet types, and Decode branches on that type. Decode always reads four function bytes from
 * an offset: byte 4 gives the LED colour, and bytes 3, 2 and 1 give the icon and mode flags. Icon
 * packets also read six single-byte booleans from the start of the payload. A seventh byte
 * decoding to "A" turns the result into a combined status packet.
 */
using System;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class TransceiverStatus_DisplayInfoDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketDecoder_CommandToPacketList();

            cmds.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            cmds.Add('A', typeof(Display_FuncDataPacket));
            cmds.Add('I', typeof(Display_IconDataPacket));

            return cmds;
        }

        /// <summary>
        /// Returns null when packet_type is neither of the two registered types. The payload must
        /// hold at least offset + 4 bytes, or the indexing below throws IndexOutOfRangeException.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            KenwoodRxPacket pkt = null;

            // With offset 7, function bytes 7 to 10 are read. An icon-only payload of six bytes
            // uses offset 0; its function data is decoded but not used.
            int offset = (packet_type == typeof(Display_IconDataPacket) && data.Length > 6) ? 7 : 0;

            // The LED checks run in order Green, Red, Orange, and the first match wins. If byte 4
            // carries both the Green and Red bits, the result is Green; if it carries none of the
            // three, the result is None.
            Display_Led.LedColor led = Display_Led.LedColor.None;

            if (ByteContainsFlag(data[offset + 3], FuncData_Byte4Codes.GreenLed)) {
                led = Display_Led.LedColor.Green;
            }
            else if (ByteContainsFlag(data[offset + 3], FuncData_Byte4Codes.RedLed)) {
                led = Display_Led.LedColor.Red;
            }
            else if (ByteContainsFlag(data[offset + 3], FuncData_Byte4Codes.OrangeLed)) {
                led = Display_Led.LedColor.Orange;
            }

            Display_Led dataLed = new Display_Led(led);

            bool ost = ByteContainsFlag(data[offset + 2], FuncData_Byte3Codes.OstIcon);
            bool mail = ByteContainsFlag(data[offset + 2], FuncData_Byte3Codes.MailIcon);
            bool zoneAdd = ByteContainsFlag(data[offset + 2], FuncData_Byte3Codes.ZoneAddIcon);
            bool chAdd = ByteContainsFlag(data[offset + 2], FuncData_Byte3Codes.ChAddIcon);


            bool callIcon = ByteContainsFlag(data[offset + 1], FuncData_Byte2Codes.CallIcon);
            bool monIcon = ByteContainsFlag(data[offset + 1], FuncData_Byte2Codes.MonIcon);
            bool scanIcon = ByteContainsFlag(data[offset + 1], FuncData_Byte2Codes.ScanIcon);
            bool extSpIcon = ByteContainsFlag(data[offset + 1], FuncData_Byte2Codes.ExtSpIcon);
            bool optionIcon = ByteContainsFlag(data[offset + 1], FuncData_Byte2Codes.OptionIcon);
            bool aux_a = ByteContainsFlag(data[offset + 1], FuncData_Byte2Codes.AuxA);
            bool aux_b = ByteContainsFlag(data[offset + 1], FuncData_Byte2Codes.AuxB);


            // The lowest function byte (data[offset]) holds the mode flags, such as alert,
            // scrambler, emergency and data mode.
            bool alert = ByteContainsFlag(data[offset], FuncData_Byte1Codes.HornAlert);
            bool ta = ByteContainsFlag(data[offset], FuncData_Byte1Codes.TA);
            bool scramble = ByteContainsFlag(data[offset], FuncData_Byte1Codes.Scrambler);
            bool emergency = ByteContainsFlag(data[offset], FuncData_Byte1Codes.Emergency);
            bool digitalMode = ByteContainsFlag(data[offset], FuncData_Byte1Codes.DataMode);
            bool publicAdd = ByteContainsFlag(data[offset], FuncData_Byte1Codes.PublicAddress);
            bool addCh = ByteContainsFlag(data[offset], FuncData_Byte1Codes.AddCh);

            // Function data is built for both packet types, including icon-only payloads where it
            // is then discarded.
            Display_FuncData dataFunc = new Display_FuncData(
                alert, ta, scramble, emergency, digitalMode, publicAdd, addCh,
                callIcon, monIcon, scanIcon, extSpIcon, optionIcon, aux_a, aux_b,
                ost, mail, zoneAdd, chAdd);

            if (packet_type == typeof(Display_FuncDataPacket))
            {
                pkt = new Display_FuncDataPacket(dataLed, dataFunc);
            }

            if (packet_type == typeof(Display_IconDataPacket))
            {
                // Icon bytes are always read from positions 0 to 5, whatever the offset, so the
                // function bytes and icon bytes overlap only in the six-byte case.
                bool iconRx = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(bool));
                bool iconTx = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(1, 1), typeof(bool));
                bool iconIgn = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(2, 1), typeof(bool));
                bool iconTone = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(3, 1), typeof(bool));
                bool iconBusy = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(4, 1), typeof(bool));
                bool iconSelt = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(5, 1), typeof(bool));
                Display_IconData dataIcon = new Display_IconData(iconRx, iconTx, iconIgn, iconTone, iconBusy, iconSelt);

                // The length test runs first, so a six-byte payload never reads data[6]. With
                // seven or more bytes and a byte 6 of "A", LED, function and icon data are all
                // returned together; any other byte 6 yields icon data alone.
                if (data.Length > 6 && KenwoodObjectDecoder.DecodeObject(data.Crop(6, 1), typeof(string)).ToString() == "A") {
                    pkt = new Display_StatusInfoPacket(dataLed, dataFunc, dataIcon);
                }
                else {
                    pkt = new Display_IconDataPacket(dataIcon);
                }
            }

            return pkt;
        }

        /// <summary>
        /// True only when every bit of the flag is set in b, not just any one of them. The four
        /// overloads differ only in which per-byte flag enum they accept.
        /// </summary>
        private bool ByteContainsFlag(byte b, FuncData_Byte1Codes flag)
        {
            return ((b & (byte)flag) == (byte)flag);
        }

        private bool ByteContainsFlag(byte b, FuncData_Byte2Codes flag)
        {
            return ((b & (byte)flag) == (byte)flag);
        }

        private bool ByteContainsFlag(byte b, FuncData_Byte3Codes flag)
        {
            return ((b & (byte)flag) == (byte)flag);
        }

        private bool ByteContainsFlag(byte b, FuncData_Byte4Codes flag)
        {
            return ((b & (byte)flag) == (byte)flag);
        }
    }
}
