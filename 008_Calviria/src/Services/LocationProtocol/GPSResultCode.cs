/*
 * Ushort GPS result codes in which zero means OK and the others report an unavailable position or
 * a format error.
 */
namespace Calviria.Services.LocationProtocol
{
    public enum GPSResultCode : ushort
    {
        OK = 0x0,
		PositionNotAvailable = 0x6,
		ProtocolFormatError = 0x69
    }
}
