/*
 * Maps data-delivery state opcodes to their ushort values.
 */
namespace Calviria.Services.DataDelivery
{
    public enum DataDeliveryOpCode : ushort
    {
        LPState = 0x8,
        RRSState = 0x11,
        TPState = 0x12,
        DTPState = 0x13
    }
}
