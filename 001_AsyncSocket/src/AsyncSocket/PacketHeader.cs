using System;
using System.Runtime.InteropServices;

namespace AsyncSocket
{
    /// <summary>
    /// The header in front of every frame. It is marshalled as is (SocketUtil), so the field order
    /// and Pack = 1 are the wire layout: 11 bytes, little-endian.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PacketHeader
    {
        public UInt16 MagicNumber;
        public UInt16 uid;
        public PACKET_DATA_FORMAT DataFormat;
        public UInt16 Length;
        public UInt32 checksum;

        public static readonly PacketHeader Null = new PacketHeader();
    }
}
