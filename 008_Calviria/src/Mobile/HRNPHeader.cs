/*
 * Holds the fields of a 12-byte header as read-only properties that are set only through the
 * constructor. BuildHeaderForTransmission fills in the fixed header ID, version and destination ID
 * constants, so callers supply only the block, opcode, source, packet number, length and checksum.
 */
using System;

namespace Calviria.Mobile
{
    public class HRNPHeader
    {
        public const int HeaderSizeInBytes = 12;

        public const byte ExpectedHeaderID = (byte)0x7E;
        public const byte CurrentVersion = (byte)0x04;
        public const byte ExpectedDestID = (byte)0x10;
        public const byte UnassignedSourceID = (byte)0x20;

        public byte HeaderID { get; private set; }
        public byte Version { get; private set; }
        public byte Block { get; private set; }
        public HRNPOpCode OpCode { get; private set; }
        public byte SourceID { get; private set; }
        public byte DestID { get; private set; }
        public ushort PacketNumber { get; private set; }
        public ushort Length { get; private set; }
        public ushort Checksum { get; private set; }

        /// <summary>
        /// Stores every value exactly as given, with no check against the expected header ID,
        /// version or destination constants.
        /// </summary>
        public HRNPHeader(byte headerID, byte version, byte block, HRNPOpCode opCode, byte srcID, byte dstID, ushort packetNumber, ushort length, ushort checksum)
        {
            HeaderID = headerID;
            Version = version;
            Block = block;
            OpCode = opCode;
            SourceID = srcID;
            DestID = dstID;
            PacketNumber = packetNumber;
            Length = length;
            Checksum = checksum;
        }

        /// <summary>
        /// The header ID, version and destination are always the class constants; length and
        /// checksum are taken from the caller unchanged.
        /// </summary>
        public static HRNPHeader BuildHeaderForTransmission(byte block, HRNPOpCode opCode, byte srcID, ushort packetNumber, ushort length, ushort checksum)
        {
            return new HRNPHeader(ExpectedHeaderID, CurrentVersion, block, opCode, srcID, ExpectedDestID, packetNumber, length, checksum);
        }
    }
}
