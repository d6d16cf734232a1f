using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood
{
    /// <summary>
    /// A command to the radio: its fields in Data, in wire order. The encoder sets Command; the
    /// connection sets Seq (0..99).
    /// </summary>
    public abstract class KenwoodTxPacket
    {
        public List<object> Data { get; private set; }
        public int Seq { get; set; }
        public string Command { get; set; }

        protected KenwoodTxPacket()
        {
            Data = new List<object>();
        }

        public override string ToString()
        {
            return GetType().Name + " [" + Command + "] " + string.Join(",", Data) + " #" + Seq;
        }
    }
}

namespace DrabeLio.Radios.Kenwood.Protocol
{
    /// <summary>
    /// A packet from the radio; Radio_Seq is the radio's own sequence number.
    /// </summary>
    public abstract class KenwoodRxPacket
    {
        public string Command { get; set; }
        public int Radio_Seq { get; set; }

        public override string ToString()
        {
            return GetType().Name + " [" + Command + "] #" + Radio_Seq;
        }
    }

    /// <summary>
    /// The radio's answer to a command (None when it gave none).
    /// </summary>
    public class KenwoodTxPacketResponse
    {
        public KenwoodTxPacket InitialPacket { get; set; }
        public ResponseCode Response { get; set; }
        public int Radio_Seq { get; set; }
    }
}
