/*
 * HSTRPType values are single-bit flags, one for each packet kind, with None as zero;
 * HSTRPHeaderOption lists option codes for real time, repeater ID and slot.
 */
namespace Calviria.Repeater
{
    public enum HSTRPType : byte
    {
        None = 0x0,
        Ack = 0x1,
        Heartbeat = 0x2,
        Connect = 0x4,
        Close = 0x8,
        Reject = 0x10,
        Option = 0x20,
        Reserved1 = 0x40,
        Reserved2 = 0x80
    }
    
    public enum HSTRPHeaderOption : byte
    {
        RealTime = 0x01,
        RepeaterId = 0x03,
        SlotId = 0x04
    }
}
