/*
 * Outgoing packet whose only payload value is a bool at Data[0], which defaults to true; Acceptted
 * reads and writes that slot.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Radio_DigitalAcceptCallPacket : KenwoodTxPacket
    {
        public Radio_DigitalAcceptCallPacket() : this(true) { }

        public Radio_DigitalAcceptCallPacket(bool acceptted)
        {
            Data.Add(acceptted);
        }

        public bool Acceptted
        {
            get { return (bool)Data[0]; }
            set { Data[0] = value; }
        }
    }
}
