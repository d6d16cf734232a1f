using System;
using Calviria.Services.RadioControl;

namespace Calviria.Repeater
{
    /// <summary>
    /// What the repeater server needs: the repeater's network layout, the call keyed by default
    /// and how often registered radios are polled.
    /// </summary>
    public class CalviriaRepeaterConfig
    {
        public RepeaterNetworkInfo RepeaterNetworkInfo { get; private set; }
        public uint DefaultCallId { get; set; }
        public CallType DefaultCallType { get; set; }
        public TimeSpan RadioRegistrationFrequency { get; set; }

        public CalviriaRepeaterConfig(uint repeaterId, byte slotId)
        {
            RepeaterNetworkInfo = new RepeaterNetworkInfo(repeaterId, slotId);
        }
    }

    /// <summary>
    /// The repeater's id, slot and CAI network, its signal type and the local UDP port of each
    /// service: two for analog, six per digital slot.
    /// </summary>
    public class RepeaterNetworkInfo
    {
        public enum SignalEncoding { Analog, Digital }

        public enum Slot { Slot1, Slot2 }

        public class SlotConfig
        {
            public ushort CallControl { get; set; }
            public ushort GPS { get; set; }
            public ushort RRS { get; set; }
            public ushort Telemetry { get; set; }
            public ushort TMS { get; set; }
            public ushort Voice { get; set; }
        }

        public uint RepeaterID { get; private set; }
        public byte SlotID { get; private set; }
        public byte RepeaterCaiNetworkId { get; set; }
        public SignalEncoding Encoding { get; set; }
        public Slot SlotTarget { get; set; }
        public ushort AnalogCallControlPort { get; set; }
        public ushort AnalogVoicePort { get; set; }
        public SlotConfig DigitalSlot1 { get; private set; }
        public SlotConfig DigitalSlot2 { get; private set; }

        public RepeaterNetworkInfo(uint repeaterId, byte slotId)
        {
            RepeaterID = repeaterId;
            SlotID = slotId;
            DigitalSlot1 = new SlotConfig();
            DigitalSlot2 = new SlotConfig();
        }
    }
}
